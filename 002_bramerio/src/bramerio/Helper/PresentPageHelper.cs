/*
 * Keeps a page-type history shared across threads under one lock. The most recently pushed type
 * sits in a holding slot and moves onto the stack only when another type is pushed. Pop therefore
 * returns the type pushed before the current one, or None when nothing is stacked.
 */
using System.Collections.Generic;

namespace bramerio
{
    public class PresentPageHelper
    {
        private static Stack<ApplicationPageType> S = new Stack<ApplicationPageType>();
        private static readonly object LockHelper = new object();

        private static ApplicationPageType Wait = ApplicationPageType.None;
        public static void Push(ApplicationPageType type)
        {
            lock (LockHelper)
            {
                if (Wait == ApplicationPageType.None)
                {
                    Wait = type;
                    return;
                }
                S.Push(Wait);
                Wait = type;
            }

        }
        public static ApplicationPageType Pop()
        {
            ApplicationPageType type = ApplicationPageType.None;
            lock (LockHelper)
            {
                if (S.Count > 0)
                {
                    type = S.Pop();
                }
                // Clearing the slot means the next Push only fills the slot. For example, Push(A),
                // Push(B), Pop returns A, and a later Push(C) leaves the stack empty.
                Wait = ApplicationPageType.None;
            }
            return type;
        }
    }
}
