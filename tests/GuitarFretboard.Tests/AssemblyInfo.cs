// The app keeps one Application.Current, one set of device stand-ins and one database path per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
