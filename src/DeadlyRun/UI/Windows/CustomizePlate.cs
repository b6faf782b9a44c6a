/*
 * Holder for customize elements that moves each one under a grid layout and counts how many were
 * placed.
 */
using DG.Tweening;
using DeadlyRun.UI.Components;
using DeadlyRun.UI.Windows.Abstract;
using DeadlyRun.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using JetBrains.Annotations;
using UnityEngine.UI;

namespace DeadlyRun.UI.Windows
{
	public class CustomizePlate : MonoBehaviour
	{
		public int Count { get; private set; }

		[EditorAssigned, SerializeField]
		private GridLayoutGroup grid;

		public void Place(Abstract.CustomizeElement element)
		{
			element.transform.SetParent(grid.transform, false);
			// Only grows; nothing shown here decrements it.
			Count++;
		}
	}
}
