// Windows Forms tests share one message loop: parallel runs crash Mono's test host.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
