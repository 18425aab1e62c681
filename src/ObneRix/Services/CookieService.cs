/*
 * Declares an empty CookieService class, registered as scoped in Program.
 */
namespace ObneRix.Services;

public class CookieService
{
}
