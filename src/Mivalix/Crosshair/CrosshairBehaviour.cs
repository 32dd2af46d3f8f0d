/*
 * Builds a four-arm crosshair and a full-screen scope image on a canvas and keeps them in step
 * with the game. About every 0.2 s of fixed time, a 250-unit ray from the main camera picks the
 * arm sprite: green for a teammate and red for an opponent in team modes, red for any player in
 * GunBeast, and blue when the ray hits nothing. Spread moves the arms outward with weapon spread,
 * and ToggleScope swaps the arms for the scope. Pause and game end hide the arms, and resume shows
 * them again unless the scope is up. Build must run before the other methods, since they all use
 * the rects it creates.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Mivalix.Crosshair
{
    public class CrosshairBehaviour : MonoBehaviour
    {

        public Sprite crossBlue, crossRed, crossGreen, background, scope;
        public Canvas parentCanvas;
        public Boolean dynamicCrosshair;
        public float maxGap, size, minSpread, spreadMultiplier;
        public Transform camTransform;
        private float spreadPosition = 0;

        private Image
            crossLeftImage,
            crossRightImage,
            crossUpImage,
            crossDownImage;
        private RectTransform
            crossLeftRect,
            crossRightRect,
            crossUpRect,
            crossDownRect,
            scopeRect;

        private RaycastHit hit;
        private NetworkPlayer hitPlayer;

        /// <summary>
        /// The sprite set last applied, so a check that finds no change doesn't reassign sprites.
        /// </summary>
        private CrosshairColor currentColor = CrosshairColor.Blue;

        private float crosshairCheckTimer = 0;

        protected void Start()
        {
            // Build runs before the event subscriptions, so no handler can fire before the rects
            // exist; any camTransform set in the inspector is replaced by Camera.main below.
            Build();
            GameManager.instance.levelManager.OnGameEnd += OnGameEnd;
            GameManager.instance.levelManager.OnGamePaused += OnGamePaused;
            GameManager.instance.levelManager.OnGameResumed += OnGameResumed;

            camTransform = Camera.main.transform;
        }

        protected void FixedUpdate()
        {
            //check for crosshair color
            crosshairCheckTimer += Time.fixedDeltaTime;
            // Throttles the raycast: with a 0.02 s fixed step this runs about every tenth
            // FixedUpdate.
            if (crosshairCheckTimer >= 0.2f)
            {
                CheckCrosshairColor();
                crosshairCheckTimer = 0;
            }
        }

        private void CheckCrosshairColor()
        {
            //crosshair checker logic for teams
            if (Physics.Raycast(camTransform.position, camTransform.forward, out hit, 250))
            {
                hitPlayer = hit.collider.GetComponentInParent<NetworkPlayer>();
                // Hitting something that isn't a player leaves the color as it was, and so does
                // hitting a player in a mode not listed; only a complete miss resets to blue.
                if (hitPlayer != null)
                {
                    switch ((GameMode)GameManager.instance.room.GameMode)
                    {
                        case GameMode.CaptureTheFlag:
                        case GameMode.TeamDeathmatch:
                            SetCrosshair(hitPlayer.Team == GameManager.instance.player.Team);
                            break;
                        case GameMode.GunBeast:
                            SetCrosshairColor(CrosshairColor.Red);
                            break;
                    }
                }
            }
            else //reset crosshair color
            {
                if (currentColor != CrosshairColor.Blue)
                {
                    SetCrosshairColor(CrosshairColor.Blue);
                }
            }
        }

        void OnGameResumed()
        {
            // Arms come back only when the scope is inactive, so a scoped view stays scoped after
            // resuming.
            ToggleCrosshair(! scopeRect.gameObject.activeSelf);
        }

        void OnGamePaused()
        {
            ToggleCrosshair(false);
        }

        void OnGameEnd()
        {
            ToggleCrosshair(false);
        }

        #region Methods
        public void Build()
        {
            //rect transforms
            crossLeftRect = UIUtility.CreateImage(crossBlue, parentCanvas).GetComponent<RectTransform>();
            crossRightRect = UIUtility.CreateImage(crossBlue, parentCanvas).GetComponent<RectTransform>();
            crossUpRect = UIUtility.CreateImage(crossBlue, parentCanvas).GetComponent<RectTransform>();
            crossDownRect = UIUtility.CreateImage(crossBlue, parentCanvas).GetComponent<RectTransform>();
            scopeRect = UIUtility.CreateImage(scope, parentCanvas).GetComponent<RectTransform>();
            // The scope ignores UI raycasts so it doesn't block clicks on elements underneath.
            scopeRect.GetComponent<Image>().raycastTarget = false;

            //images
            crossLeftImage = crossLeftRect.GetComponent<Image>();
            crossRightImage = crossRightRect.GetComponent<Image>();
            crossUpImage = crossUpRect.GetComponent<Image>();
            crossDownImage = crossDownRect.GetComponent<Image>();

            //build left
            crossLeftRect.anchoredPosition = new Vector2(-size, 0);
            // Each arm is a size×size copy of the same sprite, placed size units from the centre
            // and rotated by 90°, -90°, 0° or 180°, so one upright sprite serves all four
            // directions.
            crossLeftRect.rotation = Quaternion.Euler(0f, 0f, 90f);
            crossLeftRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size);
            crossLeftRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size);

            //build right
            crossRightRect.anchoredPosition = new Vector2(size, 0);
            crossRightRect.rotation = Quaternion.Euler(0f, 0f, -90f);
            crossRightRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size);
            crossRightRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size);

            //build up
            crossUpRect.anchoredPosition = new Vector2(0, size);
            crossUpRect.rotation = Quaternion.Euler(0f, 0f, 0f);
            crossUpRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size);
            crossUpRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size);

            //build down
            crossDownRect.anchoredPosition = new Vector2(0, -size);
            crossDownRect.rotation = Quaternion.Euler(0f, 0f, 180f);
            crossDownRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size);
            crossDownRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size);

            //build scope
            scopeRect.anchoredPosition = new Vector2(0, 0);
            scopeRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, parentCanvas.pixelRect.size.y);
            scopeRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, parentCanvas.pixelRect.size.y * (16f / 9f));
            scopeRect.anchorMin = Vector2.zero;
            scopeRect.anchorMax = Vector2.one;
            scopeRect.pivot = Vector2.one * 0.5f;
            ToggleScope(false);
        }

        /// <summary>
        /// The offset is size*0.5*spread*multiplier, never below minSpread. For example size 20,
        /// spread 1 and multiplier 2 give 20, the Build position. With dynamicCrosshair off, the
        /// arms stay where Build put them.
        /// </summary>
        public void Spread(float currentSpread)
        {
            if (dynamicCrosshair)
            {
                spreadPosition = size * 0.5f * currentSpread * spreadMultiplier;
                spreadPosition = Mathf.Max(spreadPosition, minSpread);

                crossLeftRect.anchoredPosition = Vector2.left * spreadPosition;
                crossRightRect.anchoredPosition = Vector2.right * spreadPosition;
                crossUpRect.anchoredPosition = Vector2.up * spreadPosition;
                crossDownRect.anchoredPosition = Vector2.down * spreadPosition;
            }
        }

        /// <summary>
        /// The scope and the arms are mutually exclusive: turning one on turns the other off.
        /// </summary>
        public void ToggleScope(Boolean isOn)
        {
            scopeRect.gameObject.SetActive(isOn);
            ToggleCrosshair(! isOn);
        }

        public void ToggleCrosshair(Boolean isOn)
        {
            crossLeftRect.gameObject.SetActive(isOn);
            crossRightRect.gameObject.SetActive(isOn);
            crossUpRect.gameObject.SetActive(isOn);
            crossDownRect.gameObject.SetActive(isOn);
        }

        private void SetCrosshair(Boolean isFriendly)
        {
            if (isFriendly)
            {
                if (currentColor != CrosshairColor.Green)
                    SetCrosshairColor(CrosshairColor.Green);
            }
            else
            {
                if (currentColor != CrosshairColor.Red)
                    SetCrosshairColor(CrosshairColor.Red);
            }
        }

        Sprite crossSprite;

        private void SetCrosshairColor(CrosshairColor color)
        {
            currentColor = color;
            // A value outside the three colors leaves crossSprite as it was, so the previous
            // sprite is reapplied.
            switch (color)
            {
                case CrosshairColor.Blue:
                    crossSprite = crossBlue;
                    break;
                case CrosshairColor.Red:
                    crossSprite = crossRed;
                    break;
                case CrosshairColor.Green:
                    crossSprite = crossGreen;
                    break;
            }
            crossUpImage.sprite = crossSprite;
            crossDownImage.sprite = crossSprite;
            crossLeftImage.sprite = crossSprite;
            crossRightImage.sprite = crossSprite;
        }
        #endregion
    }
}
