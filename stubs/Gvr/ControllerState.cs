// Stand-in for the Google VR SDK's Gvr.Internal.ControllerState: the state a controller provider fills in.
namespace Gvr.Internal
{
    public class ControllerState { }
}
