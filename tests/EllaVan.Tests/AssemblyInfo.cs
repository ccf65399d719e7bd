using Xunit;

// Crash-log tests point the per-user data folder at a temp dir through the process
// environment, and the disc tests share the one simulated recorder, so nothing runs in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
