namespace IPLib
{
    /// <summary>
    /// 将数据可视化的接口
    /// </summary>
    public interface IDataAnalysis
    {
        /// <param name="dataAnalysisItemModel"></param>
        void AsyncDataTransmission(DataAnalysisItemModel dataAnalysisItemModel);
    }
}
