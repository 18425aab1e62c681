/*
 * Declares an empty Profile class and two plain property holders: an icon and title item with an
 * optional active flag, and a component name.
 */
namespace NorsaNex.Pages;

public class Profile
{

}

public class profileTempItems
{

    public string icon { get; set; }
    public string title{ get; set; }
    public bool? _isActive { get; set; }
}

public class TempActive {
    public string componentName { get; set; }
}
