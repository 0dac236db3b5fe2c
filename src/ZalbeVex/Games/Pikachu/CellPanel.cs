/*
 * Drives one tile of the matching board: it shows an item sprite from the chosen icon pack over a
 * tinted background, and tracks whether the tile is selected, hinted or removed. Clicks add the
 * tile's index to the shared ItemPanel selection list, and the second entry starts the pair check.
 * Every state change ends in CheckActiveHighlight, which keeps the frame and background tint in
 * step with the selected and hint flags.
 */
using DG.Tweening;
using ZalbeVex.Audios;
using UnityEngine;
using UnityEngine.UI;

namespace ZalbeVex.Games.Pikachu
{
	public class CellPanel : MonoBehaviour
	{
		public Vector2 Coordinates = new Vector2();

		[SerializeField]
		private AnimationCurve curveHint;
		[SerializeField]
		private Color colorHover;

		[SerializeField]
		private Sprite[] currentSprsItem;


		public int IDCurrentSpritePack;
		public int CellIndex;
		public int ItemIndex;

		public Image ImgBG;
		public Image ImgItem;
		public Image ImgFrame;
		public Sprite[] SprsBG;
		public Sprite SprBGWhite;
		public Color[] colorBG;
		public Sprite[] SprsItemPokemon;
		public Sprite[] SprsItemAnimal;
		public Sprite[] SprsItemFruit;
		public Sprite[] SprsItemCar;
		public Sprite[] SprsItemMonster;
		public bool CellDeactived;
		public bool CellSelected;

		/// <summary>
		/// Index into colorBG for the background tint, or -1 when the tile uses a background sprite
		/// with a plain white tint; UpdateSprite and CheckActiveHighlight both branch on it.
		/// </summary>
		private int currentIndexColorBG;
		private Button btnCell;

		private bool isShowedHint;
		private Tween tweenHint;

		public Sprite[] CurrentSprsItem
		{
			get
			{
				// An unset array, or one with fewer than 36 sprites, is replaced on first read by
				// the active pack's array.
				if (currentSprsItem == null || currentSprsItem.Length < 36)
				{
					currentSprsItem = CurrentSprsItemPack;
				}
                return currentSprsItem;
			}
			set
			{
				currentSprsItem = value;
			}
		}

		public Sprite[] CurrentSprsItemPack
		{
			get
			{
				switch (IDCurrentSpritePack)
				{
					case 0: //Pokemon
						return SprsItemPokemon;
					case 1: //Animal
						return SprsItemAnimal;
					case 2: //Fruit
						return SprsItemFruit;
					case 3: //Car
						return SprsItemCar;
					case 4: //Monster
					default:
						return SprsItemMonster;
				}
			}
		}

		public bool EnableFrame
		{
			get
			{
				return CellSelected || isShowedHint;
			}
		}

		private void Awake()
		{
			btnCell = GetComponent<Button>();
			btnCell.onClick.AddListener(HandlePointerDown);
			// Tiles start removed and hidden; ResetCell revives them, and UpdateSprite only shows
			// a tile whose CellDeactived flag is clear.
			CellDeactived = true;
			gameObject.SetActive(false);
		}

		public void UpdateSprite(int indexItem)
		{
			if (currentIndexColorBG != -1)
			{
				ImgBG.color = colorBG[currentIndexColorBG];
			}
			else
			{
				ImgBG.color = Color.white;
			}

			// Runs after the base tint, so a selected or hinted tile ends up with colorHover
			// instead of its plain colour.
			CheckActiveHighlight();

			ImgItem.sprite = CurrentSprsItem[indexItem];
			ItemIndex = indexItem;
			gameObject.SetActive(!CellDeactived);
		}

		public void SetBackground(int rand)
		{
            //Only select gras cell
			if (IDCurrentSpritePack == 0)
			{
				currentIndexColorBG = -1;
				ImgBG.sprite = SprsBG[rand];
				ImgBG.color = Color.white;
			}
			else
			{
				//White cell random color
				currentIndexColorBG = rand;
				ImgBG.sprite = SprBGWhite;
				ImgBG.color = colorBG[rand];
			}
		}


		public void HandlePointerDown()
		{
			if (CellSelected || CellDeactived)
			{
				return;
			}

			// Clicking drops any hint, but the hint fade may have left the frame transparent, so
			// the colour is reset to opaque white below.
			TurnOffHint();

			ImgFrame.color = Color.white;

			ItemPanel.Instance.ListCellSelected.Add(CellIndex);
			CellSelected = true;

			CheckActiveHighlight();

			// A second index in the list hands the pair off; the CellSelected guard above keeps
			// the same tile from being added twice.
			if (ItemPanel.Instance.ListCellSelected.Count == 2)
			{
				ItemPanel.HandleSelectItemCompleted.Invoke();
			}
			else if (ItemPanel.Instance.ListCellSelected.Count == 1)
			{
				SoundManager.Instance.PlaySfx(GameConfigs.SFX_CLIKCED);
			}
		}

        //Use For options Random icon 
		public void HandleChangeIconPack(int idPack)
		{
			IDCurrentSpritePack = idPack;
			CurrentSprsItem = CurrentSprsItemPack;

			UpdateSprite(ItemIndex);
		}

		public void ShowHint()
		{
			isShowedHint = true;
			CheckActiveHighlight();

			if (tweenHint != null)
			{
				tweenHint.Kill();
				tweenHint = null;
			}
			ImgFrame.color = Color.white;

			// Any earlier fade was killed above, so loops never stack; this one fades alpha to 0
			// over 0.5 s shaped by curveHint and repeats without end (-1 loops) until TurnOffHint
			// kills it.
			tweenHint =
				ImgFrame.DOFade(0, 0.5f).SetEase(curveHint).SetLoops(-1);
		}

		public void TurnOffHint()
		{
			isShowedHint = false;
			CheckActiveHighlight();

			if (tweenHint != null)
			{
				tweenHint.Kill();
				tweenHint = null;
			}
		}


		public void ResetCell()
		{
			TurnOffHint();

			CellSelected = false;
			CellDeactived = false;
            
			gameObject.SetActive(true);

			ImgItem.sprite = CurrentSprsItem[ItemIndex];

			ImgFrame.color = Color.white;
			CheckActiveHighlight();

		}


		public void DeActiveCell()
		{
			CellDeactived = true;
			CellSelected = false;
			ImgItem.sprite = CurrentSprsItem[ItemIndex];
			CheckActiveHighlight();
			gameObject.SetActive(false);
		}

		public void CoordinatesCell()
		{
			// Row-major layout: CellIndex 37 with WIDTH 16 gives x = 37 % 16 = 5 and y = 37 / 16 =
			// 2.
			int xPos = CellIndex % GameConfigs.WIDTH;
			int yPos = CellIndex / GameConfigs.WIDTH;

			Coordinates = new Vector2(xPos, yPos);
		}


		private void CheckActiveHighlight()
		{
			ImgFrame.enabled = EnableFrame;

			if (currentIndexColorBG != -1)
			{
				ImgBG.color = EnableFrame ? colorHover : colorBG[currentIndexColorBG];
			}
			else
			{
				ImgBG.color = EnableFrame ? colorHover : Color.white;
			}
		}
	}
}
