/*
 * Declares a class with no fields or methods.
 */
using UnityEngine;
using Zenmetor.Plugins.AAds;


public class ComponentsDebug
{
}
