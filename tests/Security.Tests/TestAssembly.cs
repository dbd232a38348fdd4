using Xunit;

// The tests share process-wide state (the registry under mono, MONO_EVENTLOG_TYPE), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
