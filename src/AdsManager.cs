/*
 * Wraps the ad SDK for banners, interstitials and rewarded videos and receives its callbacks as
 * the listener. Show calls clear the status flags and the callbacks set them, so callers poll the
 * Finished and FailedToLoad pairs to learn how a show ended. EnableADS initializes the SDK and
 * registers this object for callbacks; without it, only a refused show sets a flag.
 */
using UnityEngine;

public class AdsManager : MonoBehaviour, AppodealAds.Unity.Common.IInterstitialAdListener, AppodealAds.Unity.Common.IRewardedVideoAdListener {

	/// <summary>
	/// Only the first instance to wake is kept.
	/// </summary>
	public static AdsManager Instance;

	[SerializeField] string appKey = "YOUR_APPODEAL_APP_KEY";
	[SerializeField] bool testing = false;

	private bool interstitialWithReward;

	public bool RewardedIsFinished {
		get;
		private set;
	}
	public bool RewardedIsFailedToLoad {
		get;
		private set;
	}
	public bool InterstitialIsFinished {
		get;
		private set;
	}
	public bool InterstitialIsFailedToLoad {
		get;
		private set;
	}

	void Awake(){
		if(Instance == null){
			Instance = this;
		}
		// Test mode is switched on in Awake, before EnableADS initializes the SDK.
		if(testing)AppodealAds.Unity.Api.Appodeal.setTesting(true);
	}

	void OnDestroy(){
		Instance = null;
	}
	void OnApplicationQuit(){
		Instance = null;
	}

	void Start () {

	}

	public void EnableADS(){
		AppodealAds.Unity.Api.Appodeal.disableLocationPermissionCheck ();
		AppodealAds.Unity.Api.Appodeal.setSmartBanners (false);
		// The banner, interstitial and rewarded video formats are requested together by OR-ing
		// their flags.
		AppodealAds.Unity.Api.Appodeal.initialize(appKey, AppodealAds.Unity.Api.Appodeal.BANNER | AppodealAds.Unity.Api.Appodeal.INTERSTITIAL | AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO);

		AppodealAds.Unity.Api.Appodeal.show (AppodealAds.Unity.Api.Appodeal.BANNER_TOP);
		// These registrations route SDK events to the interface methods below.
		AppodealAds.Unity.Api.Appodeal.setInterstitialCallbacks (this);
		AppodealAds.Unity.Api.Appodeal.setRewardedVideoCallbacks (this);
	}

	public void DisableADS(){
		AppodealAds.Unity.Api.Appodeal.hide (AppodealAds.Unity.Api.Appodeal.BANNER);
	}
	
	public void ShowTopBanner(){
		// Hiding first lets the banner move between top and bottom; smart banners stay off, as in
		// EnableADS.
		AppodealAds.Unity.Api.Appodeal.hide (AppodealAds.Unity.Api.Appodeal.BANNER);
		AppodealAds.Unity.Api.Appodeal.setSmartBanners (false);
		AppodealAds.Unity.Api.Appodeal.show (AppodealAds.Unity.Api.Appodeal.BANNER_TOP);
	}
	
	public void ShowBottomBanner(){
		AppodealAds.Unity.Api.Appodeal.hide (AppodealAds.Unity.Api.Appodeal.BANNER);
		AppodealAds.Unity.Api.Appodeal.setSmartBanners (false);
		AppodealAds.Unity.Api.Appodeal.show (AppodealAds.Unity.Api.Appodeal.BANNER_BOTTOM);
		
	}

	public void HideBanner(){
		AppodealAds.Unity.Api.Appodeal.hide (AppodealAds.Unity.Api.Appodeal.BANNER);
	}
	
	public void ShowInterstitial(bool withReward = false){
		if(withReward){
			interstitialWithReward = withReward;
		}
		// Both flags are cleared before showing, so a result left from an earlier ad cannot end
		// the new wait.
		InterstitialIsFinished = false;
		InterstitialIsFailedToLoad = false;
		Debug.Log("SHOW INTERSTITIAL!!!");
		// An ad not shown, e.g. not loaded yet, sends no callback: it counts as failed to load.
		if (!AppodealAds.Unity.Api.Appodeal.show (AppodealAds.Unity.Api.Appodeal.INTERSTITIAL)) InterstitialIsFailedToLoad = true;
	}

	public void ShowRewarded(){
		RewardedIsFinished = false;
		RewardedIsFailedToLoad = false;
		Time.timeScale = 1;
		Debug.Log("Show rewaraded");
		// As in ShowInterstitial, a refused show is marked failed at once.
		if (!AppodealAds.Unity.Api.Appodeal.show (AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO)) RewardedIsFailedToLoad = true;
	}
	
	// Implementation of interstitial callbacks interface
	public void onInterstitialFailedToLoad() {
		InterstitialIsFailedToLoad = true;
	}
	
	public void onInterstitialShown() {
		Debug.Log ("Interstitial opened");
	}
	
	public void onInterstitialClosed(){
		// A closed interstitial counts as finished, whether or not it was clicked.
		InterstitialIsFinished = true;
	}
	
	public void onInterstitialClicked() {
		Debug.Log ("Interstitial clicked");
	}
	
	public void onRewardedVideoLoaded() {
		Debug.Log ("onRewardedVideoLoaded");
	}
	
	public void onRewardedVideoFailedToLoad() {
		Debug.Log ("onRewardedVideoFailedToLoad");
		RewardedIsFailedToLoad = true;
	}
	
	public void onRewardedVideoShown() {
		Debug.Log ("onRewardedVideoShown");
	}
	
	public void onRewardedVideoFinished(int amount, string name) {
		Debug.Log ("onRewardedVideoFinished");
		// The reward amount and name are ignored; only completion is recorded.
		RewardedIsFinished = true;
	}
	
	public void onInterstitialLoaded(bool isPrecache) {
		Debug.Log ("onRewardedVideoClosed");
	}

	/// <summary>
	/// Only onRewardedVideoFinished marks completion; a video closed before its end counts as
	/// failed, so the wait for it ends.
	/// </summary>
	public void onRewardedVideoClosed (bool finished) {			
		if (!finished) RewardedIsFailedToLoad = true;
	}

}
