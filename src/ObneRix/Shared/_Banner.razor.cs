/*
 * Declares a banner component with no parameters, state or markup of its own.
 */
using Microsoft.AspNetCore.Components;

namespace ObneRix.Shared
{
    public class _Banner : ComponentBase
    {
    }
}
