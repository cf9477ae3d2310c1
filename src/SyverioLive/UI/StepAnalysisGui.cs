/*
 * Panel for a StepAnalysis. Buttons start or pause it, reset it, change the projection time and
 * close the panel, while Update copies the running analysis's timer, distance, step count, average
 * step width and distance projection into the texts. Each enable resets the displayed values.
 * Start finds a StepAnalysis if none is assigned; without one, no button gets a listener.
 */
using System;
using CYTATOR.Syverio;
using CYTATOR.SyverioLive.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace CYTATOR.SyverioLive.UI
{
	public class StepAnalysisGui : MonoBehaviour
	{
		public Text timer;
		public Text distanceText;
		public Text stepText;
		public Text stepWidthText;
		public Text distanceProjection;
		public Text timeProjection;
		public Button startButton;
		public Button resetButton;
		public Button minusTime;
		public Button plusTime;
		public Button CloseButton;

		public StepAnalysis stepAnalysis;

		private void OnEnable()
		{
			ResetGUI();
		}

		private void Start()
		{
			// Unity's bool conversion treats a destroyed object as missing too.
			if (!stepAnalysis)
			{
				if (!(stepAnalysis = FindObjectOfType<StepAnalysis>()))
				{
					Debug.Log("StepAnalysis GUI : Unable to find a step analysis script.");
					return;
				}
			}

			startButton.onClick.AddListener(() =>
			{
				// The button toggles, and its label names the action of the next click.
				if (stepAnalysis.Running)
				{
					stepAnalysis.StopStepAnalysis();
					SetStartButtonText(I18n.Tr("Start"));
				}
				else
				{
					stepAnalysis.StartStepAnalysis();
					SetStartButtonText(I18n.Tr("Pause"));
				}
			});

			resetButton.onClick.AddListener(() =>
			{
				// Stops before resetting; ResetGUI then picks the button label from Running.
				stepAnalysis.StopStepAnalysis();
				stepAnalysis.ResetStepAnalysis();
				ResetGUI();
			});

			minusTime.onClick.AddListener(() =>
			{
				// Both projections are refreshed here because Update refreshes the distance
				// projection only while running.
				stepAnalysis.DecrementProjectionTimer();
				SetTimeProjection(stepAnalysis.ProjectionTime);
				SetDistanceProjection(stepAnalysis.DistanceProjection);
			});

			plusTime.onClick.AddListener(() =>
			{
				stepAnalysis.IncrementProjectionTimer();
				SetTimeProjection(stepAnalysis.ProjectionTime);
				SetDistanceProjection(stepAnalysis.DistanceProjection);
			});

			CloseButton.onClick.AddListener(() => gameObject.SetActive(false));

			// Shows the initial projection time once; the distance projection keeps its reset text
			// until the time is changed.
			SetTimeProjection(stepAnalysis.ProjectionTime);
		}

		private void Update()
		{
			// While paused, the texts keep their last values.
			if (stepAnalysis.Running)
			{
				timer.text = stepAnalysis.TimerToString();

				// One decimal place, e.g. 12.345 is shown as "12.3".
				distanceText.text = I18n.Tr("{0} meters", stepAnalysis.TotalDistance.ToString("0.0"));

				stepText.text = I18n.Tr("{0} steps", stepAnalysis.StepNumber.ToString());

				stepWidthText.text = I18n.Tr("{0} cm", stepAnalysis.AverageStepWidth.ToString());

				distanceProjection.text = I18n.Tr("{0} km", stepAnalysis.DistanceProjection.ToString("0.0"));
			}
		}

		private void SetStartButtonText(string text)
		{
			startButton.GetComponentInChildren<Text>().text = text;
		}

		private void SetTimeProjection(float projectionTime)
		{
			TimeSpan timeSpan = TimeSpan.FromSeconds(projectionTime);
			// For example, 90000 seconds is 1 day and 1 hour, giving "1d:01h:00m", and 5400
			// seconds gives "01h:30m"; seconds are dropped.
			timeProjection.text = timeSpan.Days >= 1
				? I18n.Tr("{0}d:{1}h:{2}m", timeSpan.Days.ToString("D1"), timeSpan.Hours.ToString("D2"), timeSpan.Minutes.ToString("D2"))
				: I18n.Tr("{0}h:{1}m", timeSpan.Hours.ToString("D2"), timeSpan.Minutes.ToString("D2"));
		}

		private void SetDistanceProjection(float distance)
		{
			distanceProjection.text = I18n.Tr("{0} km", distance.ToString("0.0"));
		}

		private void ResetGUI()
		{
			// Called from OnEnable, which runs before Start, so stepAnalysis may still be
			// unassigned when the button label is chosen below.
			timer.text = I18n.Tr("00m:00s");
			distanceText.text = I18n.Tr("0.0 meter");
			stepText.text = I18n.Tr("0 step");
			stepWidthText.text = I18n.Tr("0 cm");
			distanceProjection.text = I18n.Tr("0.0 km");
			// A running analysis, shown again, keeps the label of the action of the next click.
			startButton.GetComponentInChildren<Text>().text = I18n.Tr(stepAnalysis && stepAnalysis.Running ? "Pause" : "Start");
		}
	}
}
