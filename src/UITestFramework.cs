/*
 * Empty window type that adds nothing to the behavior it inherits from UIWindow.
 */
using Framework;
using UnityEngine;

public class UITestFramework : UIWindow
{
}
