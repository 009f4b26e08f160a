/*
 * Runs a daily prize wheel: the prize is chosen and credited when the spin starts, and the wheel
 * is then animated to land on it. A first press of the shared spin/stop button starts the endless
 * spin coroutine, and a second press swaps it for the stopping coroutine, which decelerates the
 * wheel onto the chosen slot. Prize and FinalWheelAngle are written by _Spin and read by _Stop, so
 * the stop only makes sense after a spin. Both coroutines route every wheel angle through
 * UpdateArrowAngle, which moves the pointer and plays the tick sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using Vellerel;

public class DailyBonus : MonoBehaviour
{
		public Transform Wheel;
		public Transform Arrow;

		/// <summary>
		/// Sixteen entries, one per 22.5 degree wheel slot (16 × 22.5 = 360), so an entry's index
		/// times 22.5 is its wheel angle.
		/// </summary>
		private static readonly int[] Prizes = { 500000, 15000, 5000, 100000, 10000, 2500, 500, 850, 1000, 2000, 3000, 450, 30000, 4000, 750, 1500 };
		public Vector3 WheelAngle = Vector3.zero;
		Vector3 ArrowAngle = Vector3.zero;

		public float ArrowStiffness = 15f;
		float SpinSpeed = -180;

		public GameObject Score;
		public GameObject Spin1;
		public GameObject Stop1;
		public GameObject Spin2;
		public GameObject Stop2;
		public Text ScoreText;
		public GameObject Jackpot;

		bool Spun = false;
		Coroutine SpinCoroutine;
		public Button SpinStopButton;

		void Start()
		{
				Debug.Log("scene loaded");
				if (ApiHandler.user.IsLoggedIn())
				{
						// When logged in, the visit time is stored in the user's extras under
						// "daily bonus".
						ApiHandler.user.SetExtras("daily bonus", DateTime.Now.ToString());
				}
		}

		public void Spin()
		{
				// The same button both starts and stops. Spun is never reset, so later presses
				// always go to the stop branch.
				if (!Spun)
				{
						Spin1.SetActive(false);
						Spin2.SetActive(false);
						Stop1.SetActive(true);
						Stop2.SetActive(true);
						Spun = true;
						SpinCoroutine = StartCoroutine(_Spin());
				}
				else
				{
						SpinStopButton.interactable = false;
						Stop();
				}
		}
		int Prize = 0;
		float FinalWheelAngle = 0;
		IEnumerator _Spin()
		{
				// Any draw above 1000 walks forward, wrapping at the end, to the next entry of
				// 1000 or less. For example, 3 (100000) goes to 4 (10000), then 5 (2500), and
				// stops at 6 (500), giving a final angle of 135.
				Prize = ReferenceManager.random.Next(0, Prizes.Length);
				if (Prizes[Prize] > 1000)
				{
						while (Prizes[Prize] > 1000)
						{
								Prize++;
								if (Prize >= Prizes.Length)
								{
										Prize = 0;
								}
						}
				}
				FinalWheelAngle = 22.5f * Prize;
				// The reward is credited and the play time recorded here, at spin start, before
				// the wheel visibly stops.
				ScoreManager.Instance.AddScore(Prizes[Prize]);
				Analytics.Instance.Event("1", Analytics.EventCategory.Core, "Daily bonus", Prizes[Prize]);
        PlayerPrefs.SetString("DAILY_BONUS_PLAYED_LAST", DateTime.Now.ToString());
				while (true)
				{
						while (WheelAngle.z < 300)
						{
								WheelAngle.z = Mathf.MoveTowards(WheelAngle.z, 360, SpinSpeed * Time.deltaTime);
								Wheel.localEulerAngles = WheelAngle;
								UpdateArrowAngle(WheelAngle.z);
								yield return null;
						}
						WheelAngle.z -= 360;
				}
		}

		public void Stop()
		{
				StopCoroutine(SpinCoroutine);
				StartCoroutine(_Stop());
		}

		void OnJackpot()
		{
				SoundManager.PlayJackpot();
				Jackpot.SetActive(true);
		}

		IEnumerator _Stop()
		{
				float Drag = 0.07f;
				// Reading back from the transform gives Unity's 0–360 angle.
				WheelAngle = Wheel.localEulerAngles;
				while (SpinSpeed < -60)
				{
						// Speed eases 7% per frame toward -30, for example -180 then -169.5, and
						// this phase ends once it is slower than -60.
						SpinSpeed = Mathf.Lerp(SpinSpeed, -30, Drag);
						WheelAngle.z += SpinSpeed * Time.deltaTime;
						Wheel.localEulerAngles = WheelAngle;
						UpdateArrowAngle(WheelAngle.z);
						yield return null;
				}
				WheelAngle = Wheel.localEulerAngles;
				// Since the wheel turns toward smaller angles, adding 360 keeps the current angle
				// above the target so the coasting loop moves down onto it.
				if (FinalWheelAngle >= WheelAngle.z)
				{
						WheelAngle.z += 360;
				}
				while (WheelAngle.z - FinalWheelAngle > 45)
				{
						WheelAngle.z += SpinSpeed * Time.deltaTime;
						Wheel.localEulerAngles = WheelAngle;
						UpdateArrowAngle(WheelAngle.z);
						yield return null;
				}
				while (Mathf.Abs(WheelAngle.z - FinalWheelAngle) > 1f)
				{
						// Eases in over the final 45 degrees and stops within 1 degree of the
						// slot.
						WheelAngle.z = Mathf.Lerp(WheelAngle.z, FinalWheelAngle, Time.deltaTime);
						Wheel.localEulerAngles = WheelAngle;
						UpdateArrowAngle(WheelAngle.z);
						yield return null;
				}
				if (Prizes[Prize] == 500000)
				{
						OnJackpot();
				}
				else
				{
						SoundManager.PlayReward();
				}
				Score.SetActive(true);
				ScoreText.text = Prizes[Prize].ToString();
		}

		void UpdateArrowAngle(float WheelAngle)
		{
				while (WheelAngle > 0)
				{
						WheelAngle -= 360;
				}
				// Shifts the angle to zero or below, then measures where it falls inside its 22.5
				// degree slot. For example, 12 becomes -348, and 348 % 22.5 − 7.5 = 3, which
				// deflects the arrow by 40 × 3 / 7.5 = 16 degrees and replays the tick.
				float MidPos = Mathf.Abs(WheelAngle) % 22.5f - 7.5f;
				if (MidPos < 7.5f && MidPos > 0)
				{
						SoundManager.StopWheelSpin();
						SoundManager.PlayWheelSpin();
						ArrowAngle.z = 40 * MidPos / 7.5f;
				}
				else
				{
						// Outside that window the arrow springs back toward zero, faster with
						// higher ArrowStiffness.
						ArrowAngle.z = Mathf.Lerp(ArrowAngle.z, 0, Time.deltaTime * ArrowStiffness);
				}
				Arrow.localEulerAngles = ArrowAngle;
		}

		public void GoBack()
		{
				FadeScreenSwitcher.Instance.FadeIn();
				SceneManager.LoadSceneAsync("main menu");
				AdManager.ShowVideoAd(); //show ad after going back to menu
		}
}
