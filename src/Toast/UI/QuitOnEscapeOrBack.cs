using UnityEngine;

namespace Toast.UI
{
	/// <summary>
	/// Quits the application when Escape (Android's Back) is pressed, while enabled.
	/// </summary>
	public class QuitOnEscapeOrBack : global::Utils.SingletonMonoBehaviour<QuitOnEscapeOrBack>
	{
		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
				Application.Quit();
		}
	}
}
