/*
 * Plays background music and sound effects through two AudioSources added to its own GameObject,
 * and keeps on/off choices in PlayerPrefs under the keys Effct and Music. Awake publishes the
 * component as the static Instance and restores the saved switches. Update restarts music whenever
 * the music source has non-zero volume and is idle, using the last chosen mode (order, repeat or
 * random), and clears the effect flag once an effect ends. Playing an effect stops the music, and
 * Update does not restart it until the effect has finished.
 */
using System;
using UnityEngine;

public class SoundControl : MonoBehaviour
{
	private void Awake()
	{
		Instance = this;
		// -1 means no track is chosen yet, so the first OrderMusic plays index 0 and RepeatMusic
		// clamps to 0.
		_music_index = -1;
		_effct_flag = false;
		_play_type = PlayType.None;
		this.EffctAudio = gameObject.AddComponent<AudioSource>();
		this.EffctAudio.playOnAwake = false;
		this.MusicAudio = gameObject.AddComponent<AudioSource>();
		this.MusicAudio.playOnAwake = false;
		InitSoundBtn();
	}

	private void Update()
	{
		if (!_effct_flag && this.MusicAudio.volume != 0f && !this.MusicAudio.isPlaying)
		{
			PlayMusic();
		}
		if (_effct_flag && !this.EffctAudio.isPlaying)
		{
			_effct_flag = false;
		}
	}

	public void OrderMusic()
	{
		if (this.MusicAssets.Length == 0)
		{
			return;
		}
		// This steps to the next track and wraps; with 3 tracks, index 2 goes to 0.
		_music_index++;
		if (_music_index == this.MusicAssets.Length)
		{
			_music_index = 0;
		}
		_play_type = PlayType.Order;
		PlaySound(this.MusicAudio, this.MusicAssets[_music_index]);
	}

	public void RepeatMusic()
	{
		if (this.MusicAssets.Length == 0)
		{
			return;
		}
		if (_music_index < 0)
		{
			_music_index = 0;
		}
		_play_type = PlayType.Repeat;
		PlaySound(this.MusicAudio, this.MusicAssets[_music_index]);
	}

	public void RandomMusic()
	{
		int count = this.MusicAssets.Length;
		if (count == 0)
		{
			return;
		}
		// The int overload of Range excludes count, so the result is any index from 0 to count-1,
		// and the same track can repeat.
		_music_index = UnityEngine.Random.Range(0, count);
		_play_type = PlayType.Random;
		PlaySound(this.MusicAudio, this.MusicAssets[_music_index]);
	}

	/// <summary>
	/// With PlayType.None, as after Awake, nothing plays, so music stays silent until one of the
	/// three mode methods has been called.
	/// </summary>
	private void PlayMusic()
	{
		switch (_play_type)
		{
		case PlayType.Order:
			OrderMusic();
			return;
		case PlayType.Repeat:
			RepeatMusic();
			return;
		case PlayType.Random:
			RandomMusic();
			return;
		default:
			return;
		}
	}

	public void PlayEffect(string name)
	{
		_effct_flag = true;
		this.MusicAudio.Stop();
		PlaySound(this.EffctAudio, GetEffctAudio(name));
	}

	public void PlayMusic(string name)
	{
		PlaySound(this.MusicAudio, GetMusicAudio(name));
	}

	/// <summary>
	/// The open button is what shows while effects are on, so clicking it saves 0, silences effects
	/// and switches to the close button.
	/// </summary>
	public void EffctOpenClick()
	{
		PlayerPrefs.SetInt(SoundControl.EffctKey, 0);
		PlayerPrefs.Save();
		SetPlayEffct(false);
	}

	public void EffctCloseClick()
	{
		PlayerPrefs.SetInt(SoundControl.EffctKey, 1);
		PlayerPrefs.Save();
		SetPlayEffct(true);
	}

	public void MusicOpenClick()
	{
		PlayerPrefs.SetInt(SoundControl.MusicKey, 0);
		PlayerPrefs.Save();
		SetPlayMusic(false);
	}

	public void MusicCloseClick()
	{
		PlayerPrefs.SetInt(SoundControl.MusicKey, 1);
		PlayerPrefs.Save();
		SetPlayMusic(true);
	}

	/// <summary>
	/// A missing key counts as on, so a first launch has both effects and music enabled.
	/// </summary>
	private void InitSoundBtn()
	{
		if (PlayerPrefs.HasKey(SoundControl.EffctKey))
		{
			if (PlayerPrefs.GetInt(SoundControl.EffctKey) == 1)
			{
				SetPlayEffct(true);
			}
			else
			{
				SetPlayEffct(false);
			}
		}
		else
		{
			SetPlayEffct(true);
		}
		if (PlayerPrefs.HasKey(SoundControl.MusicKey))
		{
			if (PlayerPrefs.GetInt(SoundControl.MusicKey) == 1)
			{
				SetPlayMusic(true);
				return;
			}
			SetPlayMusic(false);
			return;
		}
		else
		{
			SetPlayMusic(true);
		}
	}

	private AudioClip GetEffctAudio(string name)
	{
		for (int i = 0; i < this.EffctAssets.Length; i++)
		{
			if (this.EffctAssets[i].name == name)
			{
				return this.EffctAssets[i];
			}
		}
		return null;
	}

	private AudioClip GetMusicAudio(string name)
	{
		for (int i = 0; i < this.MusicAssets.Length; i++)
		{
			if (this.MusicAssets[i].name == name)
			{
				return this.MusicAssets[i];
			}
		}
		return null;
	}

	private void SetPlayEffct(bool flag)
	{
		if (flag)
		{
			this.EffctAudio.volume = 1f;
			// Each button is tested with Unity's object check, so either button may be left
			// unassigned.
			if (this.EffctOpenBtn)
			{
				this.EffctOpenBtn.SetActive(true);
			}
			if (this.EffctCloseBtn)
			{
				this.EffctCloseBtn.SetActive(false);
			}
		}
		else
		{
			this.EffctAudio.volume = 0f;
			if (this.EffctOpenBtn)
			{
				this.EffctOpenBtn.SetActive(false);
			}
			if (this.EffctCloseBtn)
			{
				this.EffctCloseBtn.SetActive(true);
			}
		}
	}

	private void SetPlayMusic(bool flag)
	{
		if (flag)
		{
			// Music plays at 0.2 volume when on. Zero volume is what Update reads as music being
			// off.
			this.MusicAudio.volume = 0.2f;
			PlayMusic();
			if (this.MusicOpenBtn)
			{
				this.MusicOpenBtn.SetActive(true);
			}
			if (this.MusicCloseBtn)
			{
				this.MusicCloseBtn.SetActive(false);
			}
		}
		else
		{
			this.MusicAudio.volume = 0f;
			this.MusicAudio.Stop();
			if (this.MusicOpenBtn)
			{
				this.MusicOpenBtn.SetActive(false);
			}
			if (this.MusicCloseBtn)
			{
				this.MusicCloseBtn.SetActive(true);
			}
		}
	}

	private void PlaySound(AudioSource source, AudioClip clip)
	{
		// A name not found in the asset arrays gives a null clip, and nothing plays. For an
		// effect, PlayEffect has still stopped the music.
		if (clip != null)
		{
			source.clip = clip;
			source.Play();
		}
	}

	public static SoundControl Instance;

	public GameObject EffctOpenBtn;

	public GameObject EffctCloseBtn;

	public GameObject MusicOpenBtn;

	public GameObject MusicCloseBtn;

	public AudioClip[] EffctAssets;

	public AudioClip[] MusicAssets;

	private AudioSource EffctAudio;

	private AudioSource MusicAudio;

	private bool _effct_flag;

	private int _music_index;

	private PlayType _play_type;

	private static string EffctKey = "Effct";

	private static string MusicKey = "Music";
}
