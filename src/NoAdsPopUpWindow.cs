/*
 * A window type that adds nothing of its own; all its behaviour comes from Window.
 */
using DeadlyRun.UI;
using DeadlyRun.UI.Components;
using UnityEngine;

public class NoAdsPopUpWindow : Window
{}
