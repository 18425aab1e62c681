/*
 * Declares an empty Resource class with no members.
 */
namespace ObneRix.Resources;

public class Resource
{
}
