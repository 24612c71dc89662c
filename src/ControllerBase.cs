/*
 * Shared base for controllers. It gives each controller an enabled flag that toggles the
 * component, raises static enable and disable events, and caches the main camera. Subclasses hook
 * their subscriptions into ConnectToEvents and DisconnectFromEvents, which run only when the
 * enabled state actually changes.
 */
using UnityEngine;

/// <summary>
/// Base class for all controllers
/// </summary>
public abstract class ControllerBase : OverridableMonoBehaviour
{
    static public event System.Action <ControllerBase> OnControllerEnabled;
	static public event System.Action <ControllerBase> OnControllerDisabled;

	[SerializeField]
	private bool _isEnabled;
	private Camera _mainCam;

    public bool IsEnabled {
		get { 
			return _isEnabled; 
		}
		set{
			_isEnabled = value;
		}
	}

	/// <summary>
	/// Resolved once, from CameraController when it exists and otherwise from Camera.main. It is
	/// cached until Unity reports the camera as destroyed.
	/// </summary>
	public Camera MainCam{
		get {
			if(_mainCam==null){
				_mainCam = CameraController.Instance != null ? CameraController.Instance.GetMainCamera () : Camera.main;
			}

			return _mainCam;
		}
	}

	protected override void OnDestroy ()
    {
        base.OnDestroy ();
		// Disabling on destroy removes a subclass's event subscriptions.
		DisableController ();
    }

    public virtual void EnableController ()
    {
        // Connects only on a change from disabled to enabled, so repeated calls do not subscribe
        // twice. A controller serialized with _isEnabled already true skips connecting on its
        // first call.
        if(!_isEnabled){
			ConnectToEvents ();
		}
		
        _isEnabled = true;
        enabled = true;

        if (OnControllerEnabled != null)
            OnControllerEnabled (this);
    }

    public virtual void DisableController ()
    {
        if(_isEnabled){
			DisconnectFromEvents ();
		}
		
        _isEnabled = false;
        enabled = false;

        if (OnControllerDisabled != null)
            OnControllerDisabled (this);
    }

    protected virtual void ConnectToEvents()
    {
		
    }

    protected virtual void DisconnectFromEvents()
    {
		
    }

    /// <summary>
    /// Disable all active Controllers
    /// </summary>
    public static void DisableAll()
    {
        // FindObjectsOfType returns only active objects, so controllers on inactive objects are
        // not disabled.
        ControllerBase[] activeControllers = GameObject.FindObjectsOfType<ControllerBase>();
        foreach (ControllerBase item in activeControllers)
        {
            item.DisableController();
        }
    }

}
