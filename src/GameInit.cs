/*
 * MonoBehaviour with no fields or methods, so attaching it has no effect by itself.
 */
using UnityEngine;

public class GameInit : MonoBehaviour
{

}
