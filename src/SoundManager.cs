using UnityEngine;

public class SoundManager : Singleton<SoundManager>
{
    public AudioSource Jackpot;
    public AudioSource Reward;
    public AudioSource WheelSpin;

    public static void PlayJackpot()
    {
        Instance.Jackpot.Play();
    }

    public static void PlayReward()
    {
        Instance.Reward.Play();
    }

    public static void PlayWheelSpin()
    {
        Instance.WheelSpin.Play();
    }

    public static void StopWheelSpin()
    {
        Instance.WheelSpin.Stop();
    }
}
