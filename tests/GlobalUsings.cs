global using Xunit;
global using System.Text.Json.Nodes;
global using static NordeFen.UnattendedWeighing.Tests.Api;
[assembly: CollectionBehavior(DisableTestParallelization = true)]
