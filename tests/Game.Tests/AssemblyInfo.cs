using Xunit;

// The engine stand-in is one player per process: tests that run frames must not overlap.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
