/*
 * Controller backend contract with pause and resume hooks plus a state read that takes a
 * ControllerState.
 */
namespace Gvr.Internal {
  internal interface IControllerProvider {
    void OnPause();
    void OnResume();
    void ReadState(ControllerState outState);
  }
}
