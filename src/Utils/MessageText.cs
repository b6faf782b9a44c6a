using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Utils
{
	/// <summary>
	/// One status message on screen: it shows its text for a while, then removes itself.
	/// </summary>
	public class MessageText : MonoBehaviour
	{
		[SerializeField] private Text text;
		[SerializeField] private float lifeTime = 2f;

		public void SetText(string message)
		{
			text.text = message;
			Debug.Log("Message: " + message);
			StartCoroutine(KillLater());
		}

		private IEnumerator KillLater()
		{
			yield return new WaitForSeconds(lifeTime);
			Kill();
		}

		public void Kill()
		{
			if (this)
				Destroy(gameObject);
		}
	}
}
