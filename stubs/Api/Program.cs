// Stand-in for the chain's REST back end, which cannot be had here (see README).
// Start: dotnet run --project stubs/Api -- --urls http://localhost:5005
namespace BackendStub;

static class Program
{
    static void Main(string[] args) => Backend.Create(args, new Clock()).Run();
}
