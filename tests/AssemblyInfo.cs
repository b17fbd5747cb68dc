using Xunit;

// The library keeps its state in static managers (data manager, language, error events, decoders),
// so test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
