// Stand-in for the Blazored.SessionStorage package, which no registry here serves.
// It holds only what the app uses: the injected service type (no member of it is called) and a class to register.
namespace Blazored.SessionStorage
{
    public interface ISessionStorageService
    {
    }

    public class SessionStorageService : ISessionStorageService
    {
    }
}
