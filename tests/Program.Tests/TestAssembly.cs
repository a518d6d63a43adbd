using Xunit;

// The tests share one display, fixed loopback ports and the instrument library's eight indices, so
// they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
