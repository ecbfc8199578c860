using Xunit;

// The Core's request layer and the Android stand-in are static: one test runs at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
