/*
 * Runs the music selection panel. In Start, ListInit builds one grid cell per AudioManager config
 * except Immersion, and each cell holds two tracks with a play button and an enable toggle. Open
 * fades in, reapplies the unlock state through Refresh and starts the rain after the fade. Close
 * fades out, returns to the main menu, stops any preview and hides the rain masks. All cells share
 * a single preview, tracked by _playFlag and _playMusicItem. The enable toggles refuse to turn off
 * the last enabled track with an active border.
 */
using DG.Tweening;
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Weltavex
{
	public class MusicWidget : MonoBehaviour
	{
		#region variable
		public Button albumBtn;
		public Transform content;
		public RectTransform itemPrefab;
		public float itemXDiff = 250f;
		public float itemYDiff = 128f;
		public string[] locKeyArr;

		public string[] unlockLocKeyArr;
		/// <summary>
		/// Title line offsets and widths: wide when a cell is unlocked, narrow when it is locked.
		/// </summary>
		public float titleWideX = 116f;
		public float titleWideWidth = 132f;
		public float titleNarrowX = 160f;
		public float titleNarrowWidth = 44f;

		/// <summary>
		/// Instantiated once, into the EX cell; Open and Close play and stop that single instance.
		/// </summary>
		public ParticleSystem rainPrefab;
		public GameObject rainMask;

		private CanvasGroup _cg;
		/// <summary>
		/// True while a preview plays; MusicBtnClicked flips it on every press.
		/// </summary>
		private bool _playFlag;
		private MusicItem _playMusicItem;

		/// <summary>
		/// One entry per built cell, in config order, with Immersion configs left out.
		/// </summary>
		List<Item> _itemList = new List<Item>();


		private ParticleSystem _rain;

		public static MusicWidget Instance;
		#endregion variable

		#region public

		public void Close()
		{
			_cg.DOFade(0, .5f);
			_cg.blocksRaycasts = false;

			AudioManager.PlayWidget();

			UIManager.CurrWidget = UIManager.WidgetEnum.main;
			MainWidget.Instance.Open();

			// Passing the playing item makes MusicBtnClicked take its stop branch, which resets
			// the icons and the spin.
			if (_playFlag && _playMusicItem != null)
			{
				MusicBtnClicked(_playMusicItem);
			}

			for (int i = 0; i < this._itemList.Count; i++)
			{
				// Only the EX cell has masks. Both masks are created together, so the null check
				// on the first guards both. Refresh turns them on and this loop turns them off.
				if(this._itemList[i].itemList[0].mask != null)
				{
					this._itemList[i].itemList[0].mask.SetActive(false);
					this._itemList[i].itemList[1].mask.SetActive(false);
				}


			}

			// _rain exists only when ListInit met an EX config, and both Open and Close use it.
			this._rain.Stop();
		}

		public void Open()
		{
			_cg.DOFade(1, .5f).OnComplete(
				()=>
				{
					// The rain starts only after the 0.5 second fade-in ends.
					this._rain.Play();
				});
			_cg.blocksRaycasts = true;

			Refresh();

			AudioManager.PlayWidget();
		}

		#endregion public

		#region callback

		private void AlbumClicked()
		{
			// The zh-CN language code selects the first album link; every other language gets the
			// second.
			if(LocalizationManager.CurrentLanguageCode == "zh-CN")
			{
				Application.OpenURL("https://music.example/album?id=00000000");
			}
			else
			{
				Application.OpenURL("https://audio.example/sets/game-soundtrack");
			}

			AudioManager.PlayButtonTurn(true);
		}

		#endregion callback

		#region private

		/// <summary>
		/// Builds one cell's view model from child paths under trans. The prefab needs Text with
		/// ImageL and ImageR, and CG/Toggle1 and CG/Toggle2, each with Border/Checkmark, MusicBG
		/// with NormalIcon and PlayIcon, and Label. cfg.musicArr needs at least two entries.
		/// </summary>
		Item ItemInit(Transform trans, AudioManager.MusicCFG cfg)
		{
			var item = new Item();

			item.go = trans.gameObject;
			item.text = trans.Find("Text").GetComponent<Text>();

			item.theme = cfg.unlockedTheme;
			item.titleL = trans.Find("Text/ImageL").GetComponent<RectTransform>();
			item.titleR = trans.Find("Text/ImageR").GetComponent<RectTransform>();


			// Music
			MusicItem musicItem = new MusicItem();
			musicItem.checkmark = trans.Find("CG/Toggle1/Border/Checkmark").gameObject;
			// The border is the Checkmark's parent, so hiding it also hides the checkmark.
			musicItem.border = musicItem.checkmark.transform.parent.gameObject;
			musicItem.music = AudioManager.GetMusic(cfg.musicArr[0]);
			musicItem.musicBtn = trans.Find("CG/Toggle1/MusicBG").GetComponent<Button>();
			// Each listener captures its own MusicItem, so a click reports the track it belongs
			// to.
			musicItem.musicBtn.onClick.AddListener(()=> { this.MusicBtnClicked(musicItem); });
			musicItem.normalIcon = trans.Find("CG/Toggle1/MusicBG/NormalIcon").GetComponent<Image>();
			musicItem.playIcon = trans.Find("CG/Toggle1/MusicBG/PlayIcon").GetComponent<Image>();
			musicItem.toggleBtn = trans.Find("CG/Toggle1/Label").GetComponent<Button>();
			musicItem.toggleBtn.onClick.AddListener(()=> { this.MusicToggleClicked(musicItem); });
			item.itemList.Add(musicItem);

			MusicItem musicItem2 = new MusicItem();
			musicItem2.checkmark = trans.Find("CG/Toggle2/Border/Checkmark").gameObject;
			musicItem2.border = musicItem2.checkmark.transform.parent.gameObject;
			musicItem2.music = AudioManager.GetMusic(cfg.musicArr[1]);
			musicItem2.musicBtn = trans.Find("CG/Toggle2/MusicBG").GetComponent<Button>();
			musicItem2.musicBtn.onClick.AddListener(()=> { this.MusicBtnClicked(musicItem2); });
			musicItem2.normalIcon = trans.Find("CG/Toggle2/MusicBG/NormalIcon").GetComponent<Image>();
			musicItem2.playIcon = trans.Find("CG/Toggle2/MusicBG/PlayIcon").GetComponent<Image>();
			musicItem2.toggleBtn = trans.Find("CG/Toggle2/Label").GetComponent<Button>();
			musicItem2.toggleBtn.onClick.AddListener(()=> { this.MusicToggleClicked(musicItem2); });
			item.itemList.Add(musicItem2);

			return item;
		}

		/// <summary>
		/// 实例化并初始化好，等等给其他组件引用
		/// </summary>
		void ListInit()
		{
			for (int cfgIndex = 0; cfgIndex < AudioManager.Instance.CFGArr.Length; cfgIndex++)
			{
				var cfg = AudioManager.Instance.CFGArr[cfgIndex];
				// Immersion configs get no cell.
				if (cfg.unlockedTheme == GameManager.ThemeEnum.Immersion)
				{
					continue;
				}
				var itemRectTrans = itemPrefab.InstantiateComByPrefabTrans<RectTransform>(content, true);

				// Rect
				int col = cfgIndex % 2 == 0 ? 0 : 1;
				// The grid position comes from cfgIndex: even indices go left and odd ones right.
				// Indices 0 and 1 form the top row, and 2 and above the bottom row. With the
				// default spacing, cfgIndex 3 lands at (250, −128).
				int row = cfgIndex / 2 == 0 ? 0 : 1;

				float itemX = col == 0 ? -this.itemXDiff : this.itemXDiff;
				float itemY = row == 0 ? this.itemYDiff : -this.itemYDiff;

				itemRectTrans.anchoredPosition = new Vector2(itemX, itemY);

				var item = this.ItemInit(itemRectTrans, cfg);
				_itemList.Add(item);

				item.itemList[0].normalIcon.sprite = item.itemList[0].music.normalIcon;
				item.itemList[0].playIcon.sprite = item.itemList[0].music.playIcon;
				// A zero-duration fade hides the play icon at once, so only the normal icon shows
				// until playback starts.
				item.itemList[0].playIcon.DOFade(0, 0);

				item.itemList[1].normalIcon.sprite = item.itemList[1].music.normalIcon;
				item.itemList[1].playIcon.sprite = item.itemList[1].music.playIcon;
				item.itemList[1].playIcon.DOFade(0, 0);

				// Name
				if(LocalizationManager.CurrentLanguageCode == "zh-CN")
				{
					// zh-CN shows the BBName field; other languages show the music's name.
					item.itemList[0].toggleBtn.GetComponent<Text>().text = item.itemList[0].music.BBName;
					item.itemList[1].toggleBtn.GetComponent<Text>().text = item.itemList[1].music.BBName;
				}
				else
				{
					item.itemList[0].toggleBtn.GetComponent<Text>().text = item.itemList[0].music.name;
					item.itemList[1].toggleBtn.GetComponent<Text>().text = item.itemList[1].music.name;
				}


				// EX
				if (cfg.unlockedTheme == GameManager.ThemeEnum.EX)
				{
					// Only the EX cell gets the rain particles and a rain mask on each track's
					// play button, and both masks start hidden.
					this._rain = this.rainPrefab.InstantiateComByPrefabTrans<ParticleSystem>(
						itemRectTrans, true);

					// Mask
					item.itemList[0].mask = this.rainMask.InstantiateGOByPrefabTrans(
						item.itemList[0].musicBtn.transform);
					item.itemList[0].mask.SetActive(false);

					item.itemList[1].mask = this.rainMask.InstantiateGOByPrefabTrans(
						item.itemList[1].musicBtn.transform);
					item.itemList[1].mask.SetActive(false);
				}
			}
		}


		/// <summary>
		/// 播放某个音乐
		/// </summary>
		/// <param name="item">音乐对象</param>
		void MusicBtnClicked(MusicItem item)
		{
			// One shared flag tracks playback. A second press on any track stops playback and
			// resets the item that was playing.
			if (this._playFlag)
			{
				// The pressed item is replaced by the playing one, since only the playing item's
				// icons and spin need resetting.
				item = this._playMusicItem;
				AudioManager.StopMusicInUI();
				item.normalIcon.DOFade(1, 1);
				item.playIcon.DOFade(0, 1);
				// DOKill ends the endless rotation tween, and the angle is then zeroed so the
				// button rests unrotated.
				item.musicBtn.transform.DOKill();
				item.musicBtn.transform.localEulerAngles = Vector3.zero;

			}
			else
			{
				AudioManager.PlayMusicInUI(item.music.musicEnum);
				item.normalIcon.DOFade(0, 1);
				item.playIcon.DOFade(1, 1);
				// Rotates −180 degrees every 8 seconds with incremental loops and a linear ease,
				// so the button turns steadily, one full turn every 16 seconds.
				item.musicBtn.transform.DOLocalRotate(new Vector3(0, 0, -180), 8, RotateMode.Fast)
					.SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);

				this._playMusicItem = item;
			}

			// Flipped after both branches, so the next press takes the other path.
			this._playFlag = !this._playFlag;


		}
		/// <summary>
		/// 开启或者关闭某个音乐的可播放状态
		/// </summary>
		/// <param name="item"></param>
		void MusicToggleClicked(MusicItem item)
		{
			// Enabling is always allowed; disabling must pass the count below.
			var right = true;
			if (item.music.enable)  // 如果是开启的话就要去验证是否剩余子项没关闭
			{
				// Check If There's Only One Music Enabled
				var count = 0;
				// Counts tracks that are enabled and have an active border, which Refresh ties to
				// the cell being unlocked. With two counted tracks the count is 2 and the switch
				// goes ahead; with one it is 1 and nothing changes.
				for (int i = 0; i < _itemList.Count; i++)
				{
					if(this._itemList[i].itemList[0].music.enable && this._itemList[i].itemList[0].border.activeInHierarchy)
					{
						count++;

					}
					if (this._itemList[i].itemList[1].music.enable && this._itemList[i].itemList[1].border.activeInHierarchy)
					{
						count++;
					}
				}
				right = count > 1;
			}

			if (right)
			{
				item.music.SetEnable(!item.music.enable);
				item.checkmark.SetActive(item.music.enable);
			}

			// SE
			AudioManager.PlayButtonTurn(item.music.enable);
		}

		/// <summary>
		/// 根据设置重置布局
		/// </summary>
		private void Refresh()
		{
			for (int i = 0; i < _itemList.Count; i++)
			{
				// A cell is unlocked when its theme is no later than
				// PiecesManager.LastUnlockedTheme, or when GameManager.ZenUnlockFlag is set.
				var unlock = _itemList[i].theme <= PiecesManager.LastUnlockedTheme || GameManager.ZenUnlockFlag;


				// EX
				if (_itemList[i].theme == GameManager.ThemeEnum.EX)
				{
					// Only the EX cell is hidden when locked. Other locked cells stay visible at
					// half alpha and take no input.
					_itemList[i].go.SetActive(unlock);
				}

				var cg = _itemList[i].go.GetComponentInChildren<CanvasGroup>(true);
				cg.interactable = unlock;  // 是否可交互
				_itemList[i].itemList[0].border.SetActive(unlock);
				_itemList[i].itemList[1].border.SetActive(unlock);
				_itemList[i].itemList[0].checkmark.SetActive(_itemList[i].itemList[0].music.enable);
				_itemList[i].itemList[1].checkmark.SetActive(_itemList[i].itemList[1].music.enable);

				// The EX masks are shown on every refresh, whether or not the cell is unlocked.
				if (_itemList[i].itemList[0].mask != null)
				{
					_itemList[i].itemList[0].mask.SetActive(true);
					_itemList[i].itemList[1].mask.SetActive(true);
				}


				if (unlock)
				{
					// unlockLocKeyArr and locKeyArr are indexed by position in _itemList, so each
					// needs one key per built cell.
					_itemList[i].text.text = ScriptLocalizationHelper.Get(unlockLocKeyArr[i]);
					_itemList[i].titleL.anchoredPosition = new Vector2(-titleWideX, 2);
					_itemList[i].titleL.sizeDelta = new Vector2(titleWideWidth, 4);
					_itemList[i].titleR.anchoredPosition = new Vector2(+titleWideX, 2);
					_itemList[i].titleR.sizeDelta = new Vector2(titleWideWidth, 4);
					cg.alpha = 1;
				}
				else
				{
					_itemList[i].text.text = ScriptLocalizationHelper.Get(locKeyArr[i]);
					_itemList[i].titleL.anchoredPosition = new Vector2(-titleNarrowX, 2);
					_itemList[i].titleL.sizeDelta = new Vector2(titleNarrowWidth, 4);
					_itemList[i].titleR.anchoredPosition = new Vector2(+titleNarrowX, 2);
					_itemList[i].titleR.sizeDelta = new Vector2(titleNarrowWidth, 4);
					cg.alpha = .5f;
				}
			}
		}
		#endregion private

		#region MonoBehaviour

		private void Start()
		{
			// Instance is assigned in Start, so MainWidget's music button relies on this Start
			// having run.
			MusicWidget.Instance = this;
			this._cg = GetComponent<CanvasGroup>();

			// The first child must carry a Button; it acts as the close control.
			this.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(this.Close);
			this.albumBtn.onClick.AddListener(() => { this.AlbumClicked(); });

			this.ListInit();
		}
		#endregion MonoBehaviour

		#region 

		/// <summary>
		/// Per-cell state: the cell object, its title text and title lines, the theme that unlocks
		/// it, and its two tracks.
		/// </summary>
		public class Item
		{
			public GameObject go;
			public Text text;
			public GameManager.ThemeEnum theme;
			public RectTransform titleL;
			public RectTransform titleR;
			public List<MusicItem> itemList = new List<MusicItem>();
		}

		/// <summary>
		/// Per-track controls: the play button with its two icons, the enable toggle with its
		/// border and checkmark, and an optional rain mask.
		/// </summary>
		public class MusicItem
		{
			public GameObject border;
			public GameObject checkmark; // 标志 Checkmark

			public AudioManager.Music music;
			public Button musicBtn;
			public Image normalIcon;
			public Image playIcon;
			public Button toggleBtn;  // 控制启用关闭，控制显示去是音乐名
			public GameObject mask;
		}
		#endregion
	}
}
