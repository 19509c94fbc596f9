/*
 * Keeps achievement data in a lazily loaded AchievementData singleton, saved through InternalData
 * under the key "[AchievementData]"; exhibit changes save at once, while SetAchievementInfo
 * changes memory only.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class GlobalArchive  {

	public class AchievementData {

		static AchievementData instance;

		public Dictionary<string, AchievementSystem.AchievementInfo> aiDic = new Dictionary<string, AchievementSystem.AchievementInfo>();

		public List<string> eaiList = new List<string>();

		public AchievementData() {
		}

		public void SetAchievementInfo(AchievementSystem.AchievementInfo ai) {
			if (ai == null || ai.id == null) {
				return;
			}
			if (this.aiDic.ContainsKey(ai.id)) {
				this.aiDic[ai.id] = ai;
			} else {
				this.aiDic.Add(ai.id, ai);
			}
			
		}

		public AchievementSystem.AchievementInfo GetAchievementInfo(string id) {
			if (this.aiDic.ContainsKey(id)) {
				return this.aiDic[id];
			}
			return null;
		}

		public Dictionary<string, AchievementSystem.AchievementInfo>.ValueCollection GetAllAchievementInfo() {
			return this.aiDic.Values;
		}

		/// <summary>
		/// Sets the shared XJson.lpcr resolver with the listed property names before saving and
		/// leaves it set; returns the JSON, or null when InternalData.Save fails.
		/// </summary>
		public string Save() {
			XJson.lpcr = new XJson.LimitPropsContractResolver(new[] {
				  "eaiList",
				  "aiDic",
				  "id",
				  "value",
				  "isUnlock"
				}, true);

			return InternalData.Save("[AchievementData]", this);
		}

		/// <summary>
		/// Saves locally first, then sends the same JSON to GameArchive.ServerSave.
		/// </summary>
		public void ServerSave() {
			string json = Save();
			GameArchive.ServerSave("[AchievementData]", json);
		}


		/// <summary>
		/// Loads once; when nothing is stored or loading fails, an empty instance is used.
		/// </summary>
		static void Load() {
			if (instance == null) {
				instance = InternalData.Load<AchievementData>("[AchievementData]");
				if (instance == null) {
					instance = new AchievementData();
				}
			}
		}

		/// <summary>
		/// An id already listed is ignored, so repeated calls neither duplicate it nor save again.
		/// </summary>
		public static void AddExhibit(AchievementSystem.AchievementInfo ai) {
			var list = GetInstance().eaiList;
			for (int i = 0; i < list.Count; i++) {
				if (list[i].Equals(ai.id)) {
					return;
				}
			}
			list.Add(ai.id);
			GetInstance().Save();
		}

		public static void RemoveExhibit(AchievementSystem.AchievementInfo ai) {
			var list = GetInstance().eaiList;
			for (int i = 0; i < list.Count; i++) {
				if (list[i].Equals(ai.id)) {
					list.RemoveAt(i);
					GetInstance().Save();
					return;
				}
			}
		}
	    
		/// <summary>
		/// 获得自身实例
		/// </summary>
		/// <returns></returns>
		public static AchievementData GetInstance() {
			Load();
			return instance;
		}



	}

}
