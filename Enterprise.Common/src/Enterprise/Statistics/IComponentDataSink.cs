namespace Enterprise.Statistics
{
    /// <summary>
    /// Takes statistics data: instances of classes marked <see cref="StatisticsComponentAttribute"/>.
    /// </summary>
    public interface IComponentDataSink
    {
        void PutData(object data);
    }
}
