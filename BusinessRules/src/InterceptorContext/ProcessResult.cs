/*
 * Processing outcome: content update or failure flags, plus core result.
 */
namespace InterceptorContext
{
    public class ProcessResult
    {
        public bool UpdateContent { get; set; }
        public bool Failed { get; set; }
        public ResultCore ResultCore { get; set; }
    }
}
