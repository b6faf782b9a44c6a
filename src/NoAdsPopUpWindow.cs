using DeadlyRun.UI;
using DeadlyRun.UI.Buttons;
using DeadlyRun.UI.Components;
using DeadlyRun.UI.Forms.ElementForms;
using DeadlyRun.UI.Forms.ElementForms.Abstract;
using DeadlyRun.UI.Misc;
using UnityEngine;

/// <summary>
/// Carries no behaviour of its own; everything comes from Window.
/// </summary>
public class NoAdsPopUpWindow : Window
{}
