/*
 * Preprocessing outcome: whether processing is needed, plus core result.
 */
namespace InterceptorContext
{
    public class PreprocessResult
    {
        public bool IsProcessNeeded { get; set; }
        public ResultCore ResultCore { get; set; }
    }
}
