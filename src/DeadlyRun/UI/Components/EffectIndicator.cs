namespace DeadlyRun.UI.Components
{
	using Configs;
	using Core.Players;
	using DeadlyRun.Game.Players.Rewards;
	using JetBrains.Annotations;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Shows one parameter effect of the chosen boosters; an inactive indicator is free.
	/// </summary>
	public class EffectIndicator : MonoBehaviour
	{
		[SerializeField, EditorAssigned] private Image icon;
		[SerializeField, EditorAssigned] private Text value;

		public PlayerParam Param { get; private set; }

		public void Init(Effect effect, Color color)
		{
			Param = effect.Parameter;
			icon.sprite = Icons.GetParameterIcon(effect.Parameter);
			icon.color = color;
			value.text = effect.FormattedValue;
		}

		public void Deactivate()
		{
			gameObject.SetActive(false);
		}
	}
}
