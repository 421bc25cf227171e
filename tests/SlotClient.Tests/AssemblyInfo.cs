// The engine, the socket link and the singletons are static, as in the program: tests take turns.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
