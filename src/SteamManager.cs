/*
 * Component with no members; DisallowMultipleComponent prevents a second copy on one GameObject.
 */
using UnityEngine;

[DisallowMultipleComponent]
class SteamManager : MonoBehaviour {

}
