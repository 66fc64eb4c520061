/*
 * Adds nothing to ViewController; all behaviour comes from the base class.
 */
using UnityEngine;

public class SplashScreenView : ViewController
{

}
