using Xunit;

// The test classes run one after another: Mono (6.8, arm64) now and then crashes in its type
// lookup when several test classes load and JIT types from the same assemblies at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
