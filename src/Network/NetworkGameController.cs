using System.Collections;
using UnityEngine;

#if PHOTON_UNITY_NETWORKING
using Photon.Pun;
#endif

namespace Network
{
    public class NetworkGameController : GameControllerBase
    {

        public override void Pause()
        {
            UIGame.Instance.GetButtonRestart().gameObject.SetActive(false);
            OnGamePaused?.Invoke();
        }

        public override void ReturnToGame()
        {
            OnReturnToGame?.Invoke();
        }

        public override void StartGame()
        {
            UIGameStatistic.Instance.GetButtonRestart().gameObject.SetActive(false);
            base.StartGame();
        }

        protected override IEnumerator PrepareToLoadLevelTimer()
        {
            var time = this._startGameDelay;
            while (time > 0)
            {
                time -= Time.deltaTime;
                yield return null;
            }
            var createStartObjects = (ApplicationController.Instance.IsTestNetwork) ? NetworkHandlerTEST.Instance.isHost : GPSNetworkController.Instance.IsHost;
            if (GameState.Started == State || !LevelController.Instance.StartNewGameLevel(createStartObjects))
            {
                yield break;
            }
            AIController.Instance.StartAll();
            var localPlayer = PlayerController.Instance.GetLocalPlayer();
            var cameraController = CameraController.Instance;
            if (cameraController != null)
            {
                cameraController.SetPlayer(localPlayer);
            }
            this.SetViewMode(GameViewMode.View2D);
            State = GameState.Started;
            OnGameStarted?.Invoke();
            ApplicationController.Instance.EnableLoading(false);
            ApplicationController.Instance.SetLoadingState(AppLoadingState.LoadingGame);
            yield return null;
        }
    }
}
