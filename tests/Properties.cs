using Xunit;

// The engine and the client share static state (IPKernel, GlobalParameters, DDIC): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
