/*
 * Holds shared UI sprites set in the editor, reachable through the static Instance from Awake
 * until the object is destroyed.
 */
using UnityEngine;

public class UIIcons : OverridableMonoBehaviour
{
	public Sprite energy;
	public Sprite generator;
	public Sprite completed;
    public Sprite CampaignCompleted;
    public Sprite levelClosed;
    public Sprite campaignClosed;

	#region Instance
	public static UIIcons Instance { get; protected set; }
	#endregion

	protected override void Awake()
	{
		base.Awake();
		Instance = this;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Instance = null;
	}
}
