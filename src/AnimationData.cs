/*
 * Custom animation setting made of animation info entries; looks one up by exact name and builds
 * its icon from the first entry's first icon path.
 */
using UnityEngine;
using Newtonsoft.Json;

/// 自定义动画设置
public class AnimationData : ObjectData {
	[JsonIgnore]
	public Color color;
	public AnimationInfoData[] aidArray = new AnimationInfoData[0];

	public AnimationData(){
		name = "自定义动画";
	}

	public Color GetColor(){
		return color;
	}

	public Sprite GetSprite(){
		// Returns null when there are no entries or the first entry has no icon paths.
		if (aidArray != null && aidArray.Length > 0 && aidArray[0].iconPath != null && aidArray[0].iconPath.Length > 0) {
			return SpriteManager.GetSprite(aidArray[0].iconPath[0], false);
		}
		return null;
	}

	public AnimationInfoData GetAnimationInfoData(string name){
		if (aidArray != null) {
			for (int i = 0; i < aidArray.Length; i++) {
				if (aidArray[i].name == name) {
					return aidArray[i];
				}
			}
		}
		return null;
	}
}
