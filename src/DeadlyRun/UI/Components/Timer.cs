/*
 * Counts down to a UTC deadline on a Text component. StartTimer sets the deadline and whether text
 * is written. Each Update shows the remaining m:ss until the deadline passes, then clears the
 * text, deactivates and raises Elapsed. Stop halts without raising Elapsed.
 */
namespace DeadlyRun.UI.Components
{
	using System;
	using JetBrains.Annotations;
	using UnityEngine;
	using UnityEngine.UI;
	
	[RequireComponent(typeof(Text))]
	public class Timer : MonoBehaviour
	{
		private Text text;

		private DateTime deadline;

		private bool isActive;

		private bool updateTextField;

		/// <summary>
		/// Writes directly, ignoring the updateText flag.
		/// </summary>
		public string Text
		{
			set { text.text = value; }
		}
		
		private void Awake()
		{
			text = gameObject.GetComponent<Text>();
		}

		public void StartTimer(TimeSpan time, bool updateText)
		{
		    deadline = DateTime.UtcNow.Add(time);
		    isActive = true;
			updateTextField = updateText;
		}

		[UsedImplicitly]
		public void Update()
		{
			if (!isActive)
				return;

			var now = DateTime.UtcNow;

			if (now > deadline)
            {
                UpdateText("");
                // Cleared before Elapsed is raised, so the event fires once per StartTimer.
                isActive = false;
				Elapsed();
            }
            else
            {
                var ts = deadline.Subtract(now);
                // Minutes is only the minutes component, so 83 s shows "1:23" but 1 h 5 min shows
                // "5:00".
                UpdateText($"{ts.Minutes}:{ts.Seconds:D2}");
            }
        }

	    private void UpdateText(string update)
	    {
			if (updateTextField)
			{
				text.text = update;
			}
		}

        public void Stop()
        {
            isActive = false;
        }

		/// <summary>
		/// The empty default handler lets Elapsed() be invoked without a null check.
		/// </summary>
		public event Action Elapsed = () => {};
	}
}
