/*
 * Drives a single shared popup with a message and one or two buttons. Initialize fills the text
 * and the button labels and stores the click callbacks, then lays the buttons out and shows the
 * popup and the ad banner. A button click plays the click sound, calls Close to clear everything,
 * and only then runs that button's callback. The popup also shows or hides UMController's banner,
 * and Close reads MainGameController's playing state, so both singletons must exist before Awake
 * runs here.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace ZalbeVex.Games.Pikachu
{
    public class PopupController : SingletonBehaviour<PopupController>
    {
        [SerializeField]
        private Text txtContent;
        [SerializeField]
        private Button btnLeft;
        [SerializeField]
        private Button btnRight;
        [SerializeField]
        private GameObject objContent;

        /// <summary>
        /// Local positions for the buttons: two buttons sit 115.5 units left and right of centre,
        /// while a lone left button sits at centre, all at a height of -67.
        /// </summary>
        readonly static Vector3 SAVE_POSITION_BTN_LEFT = new Vector3(-115.5f, -67f, 0);
        readonly static Vector3 SAVE_POSITION_BTN_RIGHT = new Vector3(115.5f, -67f, 0);
        readonly static Vector3 SAVE_POSITION_BTN_CENTER = new Vector3(0, -67f, 0);

        RectTransform rectTFBtnLeft, rectTFBtnRight;
        Text labelBtnLeft, labelBtnRight;

        /// <summary>
        /// Set by Initialize and cleared by Close, so a callback never carries over to a later
        /// popup.
        /// </summary>
        System.Action onClickBtnLeft, onClickBtnRight;

        private void Awake()
        {
            rectTFBtnLeft = btnLeft.GetComponent<RectTransform>();
            rectTFBtnRight = btnRight.GetComponent<RectTransform>();

            // Each button's label must be a Text component on the button's first child;
            // GetChild(0) throws if the button has no children.
            labelBtnLeft = rectTFBtnLeft.transform.GetChild(0).GetComponent<Text>();
            labelBtnRight = rectTFBtnRight.transform.GetChild(0).GetComponent<Text>();

            btnLeft.onClick.AddListener(HandleBtnLeft_Clicked);
            btnRight.onClick.AddListener(HandleBtnRight_Clicked);

            // Closing here hides the popup at startup and empties its text until Initialize is
            // called.
            Close();
        }

        /// <summary>
        /// Pass an empty string as labelBtnRight, which is the default, for a single centred
        /// button. For example, Initialize("Retry?", "Yes", "No", a, b) shows two buttons.
        /// </summary>
        public void Initialize(string content, 
            string labelBtnLeft = "OK", 
            string labelBtnRight = "",
            System.Action onClickBtnLeft = null, 
            System.Action onClickBtnRight = null)
        {
            txtContent.text = content;
            this.labelBtnLeft.text = labelBtnLeft;
            this.labelBtnRight.text = labelBtnRight;
            this.onClickBtnLeft = onClickBtnLeft;
            this.onClickBtnRight = onClickBtnRight;
            ReArrangeBtn();
            // The banner is shown whenever a popup opens, even during play.
            UMController.Instance.ShowAdsBanner(true);
            objContent.SetActive(true);
        }

        public void Close()
        {
            // The banner is hidden only during play, so on menus it stays visible after the popup
            // closes.
            if(MainGameController.Instance.IsPlaying)
                UMController.Instance.ShowAdsBanner(false);
            objContent.SetActive(false);
            txtContent.text = string.Empty;
            labelBtnLeft.text = string.Empty;
            labelBtnRight.text = string.Empty;
            if (onClickBtnLeft != null)
            {
                onClickBtnLeft = null;
            }
            if (onClickBtnRight != null)
            {
                onClickBtnRight = null;
            }
        }

        private void ReArrangeBtn()
        {
            // The layout depends on the label that Initialize has just set, so this must run after
            // the labels are assigned.
            if(this.labelBtnRight.text.Equals(string.Empty))
            {
                btnRight.gameObject.SetActive(false);
                rectTFBtnLeft.localPosition = SAVE_POSITION_BTN_CENTER;
            }
            else
            {
                btnRight.gameObject.SetActive(true);
                rectTFBtnLeft.localPosition = SAVE_POSITION_BTN_LEFT;
                rectTFBtnRight.localPosition = SAVE_POSITION_BTN_RIGHT;
            }
        }

        /// <summary>
        /// Close clears both callbacks and labels before the chosen callback runs, so the callback may
        /// open the next popup.
        /// </summary>
        private void HandleBtnRight_Clicked()
        {
            var onClick = onClickBtnRight;
            SoundManager.Instance.PlaySfx(GameConfigs.SFX_CLIKCED, false);
            Close();
            if (onClick != null)
                onClick();
        }

        private void HandleBtnLeft_Clicked()
        {
            // As in the right handler, the callback is copied first, because Close sets the field
            // to null.
            var onClick = onClickBtnLeft;
            SoundManager.Instance.PlaySfx(GameConfigs.SFX_CLIKCED, false);
            Close();
            if (onClick != null)
                onClick();
        }
    }
}
