/*
 * Spectator component. While enabled it takes control away from the main player and locks the
 * camera onto one of the online ghosts, cycling with Left/Right or A/D and marking the locked one
 * in yellow. It also switches the current level to follow the locked ghost. On disable it selects
 * the player's level, relocks the camera on the player unit and restores control.
 */
using UnityEngine;
using System.Collections.Generic;

public class Multiplayer_View : MonoBehaviour {
	Multiplayer m;
	//锁定对象
	int lockIndex;
	//锁定玩家
	UnitPlayback clup;
	//上次锁定玩家
	string lastPlayerID;
	public static Multiplayer_View Create(Multiplayer m){
		if (m == null) {
			return null;
		}

		Multiplayer_View mv = new GameObject("Multiplayer_View").AddComponent<Multiplayer_View>();
		mv.m = m;

		return mv;
	}

	public void Delete(){
		Destroy(this);
	}

	private void OnEnable() {
		//---关闭控制
		Player _player = Player.GetMainPlayer();
		if (_player != null && _player.uc != null) {
			_player.uc.CloseControl();
		}
	}

	private void OnDisable() {
		//---开启控制
		Player _player = Player.GetMainPlayer();
		if (_player != null && _player.uc != null) {
			//--锁定玩家对象
			Unit _unit = Unit.GetPlayerUnit();
			if (_unit != null) {
				Level _level = _unit.Level;
				LevelManager.SelectLevel(_level);
				GameCamera.ClearLockUnit();
				GameCamera.AddLockUnit(_unit);
			}
			_player.uc.OpenControl();
		}
	}

	List<UnitPlayback> upList => m == null ? null :  m.UnitPlaybackList;

	void LockUnitPlayback(){
		if (upList == null) {
			return;
		} 
		// lockIndex wraps at both ends. With three ghosts, -1 becomes 2 and 3 becomes 0; with
		// none, the lock is cleared.
		if (lockIndex < 0) {
			lockIndex = upList.Count - 1;
		} else if (lockIndex >= upList.Count) {
			lockIndex = 0;
		}
		if (lockIndex >= 0 && lockIndex < upList.Count) {
			LockUnitPlayback(upList[lockIndex]);
		} else {
			clup = null;
		}
	}

	void LockUnitPlayback(UnitPlayback up){
		if (up == null) {
			return;
		}

		// The previous ghost's colour is set back to white before the new one turns yellow.
		if (clup != null) {
			clup.SetFTColor(Color.white);
		}
		clup = up;
		clup.SetFTColor(Color.yellow);

		if (clup.uri != null) {
			lastPlayerID = clup.uri.playerID;
		}
		
		if (GameCamera.TGetCameraMode() != GameCamera.CameraMode.LockTransform) {
			GameCamera.TSetCameraMode(GameCamera.CameraMode.LockTransform);
		}
		GameCamera.ClearLockUnit();
		GameCamera.AddLockTransform(up.transform);
	}

	private void Update() {
		if (upList == null) {
			return;
		}

		int dCount = 0;
		if (XInput.IsPressKey(KeyCode.LeftArrow, 0) || XInput.IsPressKey(KeyCode.A, 0)) {
			dCount = -1;
		} else if (XInput.IsPressKey(KeyCode.RightArrow, 0) || XInput.IsPressKey(KeyCode.D, 0)) {
			dCount = 1;
		}

		if (dCount != 0) {
			Debug.Log(upList.Count);
			lockIndex += dCount;
			LockUnitPlayback();
		} else if (clup == null && upList.Count > 0) {
			if (lastPlayerID != null) {
				for (int i = 0; i < upList.Count; i++) {
					if (upList[i].uri != null && upList[i].uri.playerID == lastPlayerID) {
						LockUnitPlayback(upList[i]);
						break;
					}
				}
			} else {
				LockUnitPlayback();
			}
		}
		
		if (clup != null && clup.GetLevel() != LevelManager.CurrentLevel) {
			LevelManager.SelectLevel(clup.GetLevel());
		}
	}
}
