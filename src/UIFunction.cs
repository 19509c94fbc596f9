/*
 * An empty subclass of FunctionRoot_Action that adds no members.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class UIFunction : FunctionRoot_Action
{

}
