using Xunit;

// The game's managers are process-wide singletons, so tests that touch them run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
