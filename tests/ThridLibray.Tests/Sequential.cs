// The tests share the stand-in SDK's two static virtual cameras, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
