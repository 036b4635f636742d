using Xunit;

// The configuration manager is a singleton and the program keeps static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
