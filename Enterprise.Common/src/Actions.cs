namespace Enterprise.Common
{
    public static class Actions
    {
        /// <summary>
        /// A handler that ignores its argument, for events that start with no subscriber.
        /// </summary>
        public static void DoNothing<T>(T argument)
        {
        }
    }
}
