/*
 * Draws one leaderboard row, showing rank, name and score, and colours it by its position or by
 * ownership. Awake stores the prefab's own colours, and Init picks a highlight or restores those
 * colours. Because of this, a plate that is initialised again does not keep an earlier highlight.
 * A tap opens either a clan overview or a player profile, chosen by the clan flag given to Init.
 */
using UnityEngine;
using Zenmetor.Localization;
using zenmetor.Gluon;

namespace Zenmetor.ContractKiller3
{
    public class LeaderboardPlate : UIElement
    {
        // Components
        public UISprite Border;
        public UISprite Line1;
        public UISprite Line2;
        public LabelLocalization Position;
        public LabelLocalization Name;
        public LabelLocalization Score;

        // Ranked colors
        public Color PlayerColor;
        public Color Rank1Color;
        public Color Rank2Color;
        public bool useRankedColors;

        // Additional
        public GameObject glowTop;
        public GameObject glowBottom;
        public int fontSizeSpecial;

        // Data
        RankedLeaderboardEntry _entry;
        /// <summary>
        /// Set by Init. Decides which field is shown as the name and which dialog a tap opens.
        /// </summary>
        bool _clanPlate;

        /// <summary>
        /// Captured in Awake from the prefab so that ResetView can restore the unhighlighted look.
        /// </summary>
        Color _borderDefaultColor;
        Color _line1DefaultColor;
        Color _line2DefaultColor;

        Color _posDefaultColor;
        Color _nameDefaultColor;
        Color _scoreDefaultColor;


        /// <summary>
        /// isQualified false replaces the rank with the not-available text, but the rank still
        /// chooses the colour below.
        /// </summary>
        public void Init(RankedLeaderboardEntry entry, bool clan, UIScrollView scrollView, bool isPlayer, bool isQualified)
        {
            Position.nonLocalizedText = !isQualified ? Strings.GetString("LID_N_A") : entry.entryValueRank.ToString();
            _clanPlate = clan;
            // Clan plates show ownerId as the name; player plates show extraInfo.
            Name.nonLocalizedText = !_clanPlate ? entry.extraInfo : entry.ownerId;
            // "n0" gives group separators and no decimals, e.g. 1234567 becomes "1,234,567" under
            // an English culture.
            Score.nonLocalizedText = entry.value.ToString("n0");
            _entry = entry;

            // Ranked colours take precedence over the player highlight. With useRankedColors on,
            // the player's own entry at rank 1 is drawn in Rank1Color, not PlayerColor. Only rank
            // 1 turns the glow on.
            if (entry.entryValueRank == 1 && useRankedColors) // First Rank 
            {
                SetView(Rank1Color, true);
            }
            else if (entry.entryValueRank == 2 && useRankedColors) // Second Rank 
            {
                SetView(Rank2Color, false);
            }
            else if (isPlayer) // Not Ranked, but my entry 
            {
                SetView(PlayerColor, false);
            }
            else
            {
                ResetView();
            }

            // Hooks the plate into the parent scroll view so that dragging on the row scrolls the
            // list. Plates without a UIDragScrollView skip this.
            var drag = GetComponent<UIDragScrollView>();
            if (drag != null)
            {
                drag.scrollView = scrollView;
            }
        }

        void SetGlowEnabled(bool value)
        {
            if (glowTop != null)
            {
                glowTop.SetActive(value);
            }
            if (glowBottom != null)
            {
                glowBottom.SetActive(value);
            }
        }

        /// <summary>
        /// Border, Position, Name and Score are used without null checks, so they must be assigned.
        /// Line1, Line2 and the glow objects are optional.
        /// </summary>
        void SetView(Color color, bool showGlow)
        {
            Border.color = color;
            if (Line1 != null)
            {
                Line1.color = color;
            }
            if (Line2 != null)
            {
                Line2.color = color;
            }
            SetLabelView(Position, color, fontSizeSpecial);
            SetLabelView(Name, color, fontSizeSpecial);
            SetLabelView(Score, color, fontSizeSpecial);
            SetGlowEnabled(showGlow);
        }

        void SetLabelView(LabelLocalization labelLocalization, Color color, int fontSize)
        {
            var labelComponent = labelLocalization.GetComponent<UILabel>();
            labelComponent.color = color;
            // The font is only overridden when fontSizeSpecial is positive. At zero the label
            // keeps its prefab size.
            if (fontSizeSpecial > 0)
            {
                labelComponent.fontSize = fontSizeSpecial;
            }
        }

        /// <summary>
        /// Restores the colours captured in Awake and hides the glow. This clears any highlight
        /// left from a previous Init.
        /// </summary>
        void ResetView()
        {
            Border.color = _borderDefaultColor;
            if (Line1 != null)
            {
                Line1.color = _line1DefaultColor;
            }
            if (Line2 != null)
            {
                Line2.color = _line2DefaultColor;
            }
            SetLabelView(Position, _posDefaultColor, fontSizeSpecial);
            SetLabelView(Name, _nameDefaultColor, fontSizeSpecial);
            SetLabelView(Score, _scoreDefaultColor, fontSizeSpecial);
            SetGlowEnabled(false);            
        }

        /// <summary>
        /// Does nothing before Init has stored an entry.
        /// </summary>
        public void OnPlateTapped()
        {
            if (_entry != null)
            {
                if (_clanPlate)
                {
                    ClanOverviewDialog.Create(_entry.ownerId);
                }
                else
                {
                    PlayerProfileDialog.Create(new PlayerInfo(_entry.ownerId, _entry.extraInfo));
                }
            }
        }

        /// <summary>
        /// Must run before any Init or ResetView, or the default colours stay at Unity's zero
        /// colour.
        /// </summary>
        void Awake()
        {
            _borderDefaultColor = Border.color;
            if (Line1 != null)
            {
                _line1DefaultColor = Line1.color;
            }
            if (Line2 != null)
            {
                _line2DefaultColor = Line2.color;
            }
            _posDefaultColor       = Position.GetComponent<UILabel>().color;
            _nameDefaultColor      = Name.GetComponent<UILabel>().color;
            _scoreDefaultColor     = Score.GetComponent<UILabel>().color;
        }
    }
}
