/*
 * Static helpers for the NGUI screens. They convert between screen pixels and UI-root units, with
 * the UI treated as a fixed 1280 units tall and as wide as the aspect ratio allows. They also
 * format colors, ranks and numbers with K, M and B suffixes, give localized names for game enums,
 * and set up store icons, decorating weapon icons with effect shaders and background prefabs. The
 * rest are per-character input validators and reflection helpers that call a named method on every
 * component of a type across a hierarchy.
 */
using UnityEngine;
using System;
using Zenmetor.ContractKiller3.Game;
using System.Text;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Reflection;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
    public static class UIUtil
    {
        //From NGUI ui root
        private const float UIRootConstantHeight = 1280f;

        /// <summary>
        /// Cleared at the start of each short-number formatter and turned into a new string at the
        /// end; being shared static state, calls from several threads at once would mix their
        /// output.
        /// </summary>
        public static readonly StringBuilder TempBuffer = new StringBuilder(256);
        /// <summary>
        /// One suffix per power of 1000, read at index exp - 1: exponent 1 gives K and exponent 8
        /// gives Sp, and there is no entry for larger exponents.
        /// </summary>
        public static readonly string[] ShortExpNames = new string[] { "K", "M", "B", "T", "Qd", "Qn", "Sx", "Sp" };

        public static float ScreenAspect()
        {
            // The 1.0f factor forces float division; a 1920 by 1080 screen gives about 1.778, so
            // ScreenWidth is about 2276 units while the height stays 1280.
            return (1.0f * Screen.width) / Screen.height;
        }

        public static float ScreenHeight()
        {
            return UIRootConstantHeight;
        }

        public static float ScreenWidth()
        {
            return ScreenHeight() * ScreenAspect();
        }

        public static Vector2 ViewportPointToScreenPoint(Vector2 viewPos)
        {
            // Maps viewport coordinates (0 to 1) to UI units centred on the screen: (0.5, 0.5)
            // gives (0, 0) and (1, 1) gives half the width and 640.
            return new Vector2(ScreenWidth() * (viewPos.x - 0.5f), ScreenHeight() * (viewPos.y - 0.5f));
        }

        public static float PixelsToLocal()
        {
            // UI units per screen pixel; on a 1080-pixel-tall screen this is 1280 / 1080, about
            // 1.185, and LocalToPixels is its inverse.
            return ScreenHeight() / Screen.height;
        }

        public static float LocalToPixels()
        {
            return Screen.height / ScreenHeight();
        }

        public static string ToNGUIString(this Color c)
        {
            return "[" + NGUIText.EncodeColor(c) + "]";
        }

        public static bool IsColorString(string color)
        {
            // Only the length is checked, so any six characters count, hex digits or not.
            return !string.IsNullOrEmpty(color) && color.Length == 6;
        }

        public static Color ToNGUIColor(this string s)
        {
            return NGUIText.ParseColor(s);
        }

        public static string FormatRankString(int rank)
        {
            // The custom format groups digits with the culture's separator and always shows at
            // least one digit: 1234567 gives #1,234,567 and 0 gives #0.
            return string.Format("#{0:#,###,###0}", rank);
        }

        public static Color ColorRGBA255(int r, int g, int b, int a)
        {
            // Maps 0 to 255 channels onto 0 to 1, so 128 becomes about 0.502; values are not
            // clamped.
            return new Color(r/255.0f, g/255.0f, b/255.0f, a/255.0f);
        }

        public static string GetIconSpriteName(this CountableItemType type)
        {
            switch (type)
            {
                case CountableItemType.hc:
                    return "HCIcon";
                case CountableItemType.sc:
                    return "SCIcon";
                default:
                    return "3rdCIcon";
            }
        }

        public static string GetLocalizedIconName(this WeaponType type)
        {
            switch (type)
            {
                case WeaponType.Assault:
                    return Zenmetor.Localization.Strings.GetString("LID_ASSAULT_ICON");
                case WeaponType.Sniper:
                    return Zenmetor.Localization.Strings.GetString("LID_SNIPER_ICON");
                case WeaponType.Energy:
                    return Zenmetor.Localization.Strings.GetString("LID_ENERGY_ICON");
                case WeaponType.Heavy:
                    return Zenmetor.Localization.Strings.GetString("LID_HEAVY_ICON");
                default:
                    return string.Empty;
            }
        }

        public static string GetLocalizedDamageParamName(this DroneWeaponType type)
        {
            // Minigun and rocket launcher share the damage label; unlisted types get an empty
            // string, as in the other name lookups here.
            switch (type)
            {
                case DroneWeaponType.minigun:
                    return Zenmetor.Localization.Strings.GetString("LID_DAMAGE");
                case DroneWeaponType.rocket_launcher:
                    return Zenmetor.Localization.Strings.GetString("LID_DAMAGE");
                case DroneWeaponType.heal_gun:
                    return Zenmetor.Localization.Strings.GetString("LID_HEAL");
                case DroneWeaponType.shield_gun:
                    return Zenmetor.Localization.Strings.GetString("LID_SHIELD");
                default:
                    return string.Empty;
            }
        }

        public static string GetLocalizedName(this ClanState.JoinType type)
        {
            switch (type)
            {
                case ClanState.JoinType.AnyoneCanJoin:
                    return Zenmetor.Localization.Strings.GetString("LID_ANYONE_CAN_JOIN");
                case ClanState.JoinType.ApplicationOnly:
                    return Zenmetor.Localization.Strings.GetString("LID_APPLICATION_ONLY");
                case ClanState.JoinType.InviteOnly:
                    return Zenmetor.Localization.Strings.GetString("LID_INVITE_ONLY");
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// AnyoneCanJoin wins over InviteOnly when both are on, and ApplicationOnly is returned
        /// whenever neither of those two is on.
        /// </summary>
        public static ClanState.JoinType GetJoinTypeFromToggles(UIToggle anyoneCanJoin, UIToggle inviteOnly,
                                                                UIToggle applicationToggle)
        {
            if (anyoneCanJoin.value)
            {
                return ClanState.JoinType.AnyoneCanJoin;
            }

            if (inviteOnly.value)
            {
                return ClanState.JoinType.InviteOnly;
            }

            return ClanState.JoinType.ApplicationOnly;
        }

        public static void SetupJoinTypeToggles(UIToggle anyoneCanJoin, UIToggle inviteOnly,
                                                UIToggle applicationToggle, ClanState.JoinType joinType)
        {
            // Turns on exactly one toggle for each of the three join types, the reverse of
            // GetJoinTypeFromToggles.
            anyoneCanJoin.value = joinType == ClanState.JoinType.AnyoneCanJoin;
            inviteOnly.value = joinType == ClanState.JoinType.InviteOnly;
            applicationToggle.value = joinType == ClanState.JoinType.ApplicationOnly;
        }

        /// <summary>
        /// Chooses how the icon is built from the store item's type. Weapons, and weapon craft
        /// parts, load normally and are then decorated when they have an effect; league items load
        /// from their own icon path; traps load the shared trap prefab and get their sprites
        /// replaced. Everything else, weapons without an effect included, falls through to the
        /// plain Init at the end.
        /// </summary>
        public static void InitItemIconWithStoreItem(StoreItemIcon icon, StoreItemRef storeItem,
            Action<GameObject> onIconAvailable = null)
        {
            if (storeItem.item is PlayerWeaponRef ||
                (storeItem.item is CraftPartRef && ((CraftPartRef)storeItem.item).IsWeaponPart()))
            {
                PlayerWeaponRef weapon = storeItem.item as PlayerWeaponRef;

                if (storeItem.item is CraftPartRef)
                {
                    // A weapon part is shown as the weapon of its first linked store item, so it
                    // needs at least one linked item whose item is a PlayerWeaponRef.
                    weapon = ((CraftPartRef) storeItem.item).linkedStoreItems[0].item as PlayerWeaponRef;
                }

                if (weapon.effectRef != null)
                {
                    icon.Init(storeItem,
                              (go) => ModifyPlayerWeaponStoreIcon(weapon, go, icon.gameObject, onIconAvailable));
                    return;
                }
            }
            else if (storeItem.item is PVPEventLeagueRef)
            {
                icon.Init(((PVPEventLeagueRef)storeItem.item).icon_path, onIconAvailable);
                return;
            }
            else if (storeItem.item is TrapRef)
            {
                icon.Init(Env.play.rules.consts.trapIconPrefab, storeItem.Get_icon_pack_id(), storeItem.item,
                          (go) => ModifyTrapStoreIcon(storeItem, go, icon, onIconAvailable));
                return;
            }

            icon.Init(storeItem, onIconAvailable);
        }

        private static void ModifyTrapStoreIcon(StoreItemRef storeItem, GameObject trapGO, StoreItemIcon icon,
                                                Action<GameObject> onIconAvailable = null)
        {
            // Every UISprite under the icon, inactive ones included, switches to the store item's
            // small icon and is resized; Invalidate and ResetAnchors make NGUI redraw and
            // re-anchor it at the new size before the trap object is reported.
            UISprite[] sprites = icon.GetComponentsInChildren<UISprite>(true);
            foreach (UISprite sprite in sprites)
            {
                sprite.SetSpriteAndResize(storeItem.Get_icon_small_path());
                sprite.Invalidate(true);
                sprite.ResetAnchors();
            }
            onIconAvailable.InvokeEvent(trapGO);
        }

        /// <summary>
        /// Layers the weapon's effect onto a loaded icon: a shader material on each UITexture under
        /// icon, a background prefab under weaponGO, and, only when full is true, a second
        /// background tinted with the effect color. scaleCoeff multiplies the scale of both
        /// prefabs. onFinish receives weaponGO at the end, but is not called when the weapon has no
        /// effect.
        /// </summary>
        public static void ModifyPlayerWeaponStoreIcon(PlayerWeaponRef weapon, GameObject weaponGO, GameObject icon,
                                                        Action<GameObject> onFinish = null, bool full = true,
                                                        float scaleCoeff = 1.0f)
        {
            if (weapon.effectRef == null)
            {
                return;
            }

            var effectColor = NGUIText.ParseColor(weapon.effect_color);

            if (!string.IsNullOrEmpty(weapon.effectRef.storeIconShader))
            {
                float timeCycle;
                // A missing TimeCycle parameter counts as 0, which leaves the textures unanimated.
                if (!weapon.effectRef.siShaderFloatParametersAndValues.TryGetValue("TimeCycle", out timeCycle))
                {
                    timeCycle = 0;
                }

                // One new material is shared by all textures of this icon, and every float
                // parameter, TimeCycle included, is copied onto it.
                Material material = new Material(Shader.Find(weapon.effectRef.storeIconShader));
                material.SetColor("_EffectColor", effectColor);

                foreach (var keyValue in weapon.effectRef.siShaderFloatParametersAndValues)
                {
                    material.SetFloat(keyValue.Key, keyValue.Value);
                }

                UITexture[] textures = icon.GetComponentsInChildren<UITexture>(true);
                for (int i = 0; i < textures.Length; i++)
                {
                    textures[i].material = material;
                    // Loops the shader's _RealTime from 0 to TimeCycle over a duration of
                    // TimeCycle, ignoring time scale; with TimeCycle 2 the value climbs from 0 to
                    // 2 and starts again.
                    if (timeCycle > 0.0f)
                    {
                        var anim = textures[i].gameObject.AddComponent<UIAnimationUITextureShaderFloat>();
                        anim.looped = true;
                        anim.ignoreTimeScale = true;
                        anim.parameter = "_RealTime";
                        anim.from = 0.0f;
                        anim.to = timeCycle;
                        anim.duration = timeCycle;
                        anim.Play();
                    }
                }
            }

            if (!string.IsNullOrEmpty(weapon.effectRef.siBGPrefab))
            {
                var go = Utils.LoadAndInstantiate(weapon.effectRef.siBGPrefab);
                go.PlaceUnder(weaponGO.transform);
                go.transform.localScale *= scaleCoeff;
            }

            if (full && !string.IsNullOrEmpty(weapon.effectRef.siBGColoredPrefab))
            {
                var go = Utils.LoadAndInstantiate(weapon.effectRef.siBGColoredPrefab);
                go.PlaceUnder(weaponGO.transform);
                go.transform.localScale *= scaleCoeff;
                UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>(true);
                foreach (UIWidget widget in widgets)
                {
                    // Each widget takes the effect's RGB but keeps its own alpha.
                    widget.color = new Color(effectColor.r, effectColor.g, effectColor.b, widget.color.a);
                }
            }

            onFinish.InvokeEvent(weaponGO);
        }

        public static string ToStringStyle1(this TimeSpan date)
        {
            // Hours are total hours, not wrapped at 24: one day, 2 hours, 3 minutes and 4 seconds
            // give 26:03:04, while zero or negative spans give 00:00:00.
            if (date.Ticks <= 0)
            {
                return "00:00:00";
            }

            return String.Format("{0:D2}:{1:D2}:{2:D2}", Mathf.FloorToInt((float)date.TotalHours), date.Minutes, date.Seconds);
        }

        /// <summary>
        /// Only UIButton components on go itself are changed, not those of children;
        /// EnableUIButtonsImplicit and SetUIButtonState work on the same set.
        /// </summary>
        public static void SetEnableUIButtons(bool enable, GameObject go)
        {
            var buttons = go.GetComponents<UIButton>();
            foreach (var btn in buttons)
            {
                btn.SetEnabled(enable);
            }
        }

        public static void EnableUIButtonsImplicit(bool enable, GameObject go)
        {
            var buttons = go.GetComponents<UIButton>();
            foreach (var btn in buttons)
            {
                btn.SetEnabledImplicit(enable);
            }
        }

        public static bool IsChinaSpecific()
        {
            return (Env.props.SKU.Runtime.UISpecialLocalizationMode == SKUSettings.UISpecialLocalizationMode.CHINA);
        }

        /// <summary>
        /// Each validator returns the character to accept, possibly upper-cased, or '\0' to reject
        /// it. This one upper-cases in the current culture, rejects quotes and backslash, and keeps
        /// only printable ASCII other than underscore.
        /// </summary>
        public static char InputValidationTextASCIIUpperCaseSafe(string text, int pos, char ch)
        {
            ch = char.ToUpper(ch, CultureInfo.CurrentCulture);

            if (ch == '\'' || ch == '"' || ch == '\\')
            {
                return '\0';
            }

            if (IsASCIITextCharacter(ch))
            {
                return ch;
            }

            return '\0';
        }

        /// <summary>
        /// Any non-control character other than quotes and backslash passes here, non-ASCII letters
        /// included.
        /// </summary>
        public static char InputValidationTextUpperCaseSafe(string text, int pos, char ch)
        {
            ch = char.ToUpper(ch, CultureInfo.CurrentCulture);

            if (char.IsControl(ch))
            {
                return '\0';
            }

            if (ch == '\'' || ch == '"' || ch == '\\')
            {
                return '\0';
            }

            return ch;
        }

        /// <summary>
        /// In China mode this behaves like InputValidationTextUpperCaseSafe; otherwise it also
        /// requires printable ASCII other than underscore.
        /// </summary>
        public static char InputValidationTextUpperCaseLocalizedSafe(string text, int pos, char ch)
        {
            ch = char.ToUpper(ch, CultureInfo.CurrentCulture);

            if (char.IsControl(ch) || ch == '\'' || ch == '"' || ch == '\\')
            {
                return '\0';
            }

            if (!IsChinaSpecific() && !IsASCIITextCharacter(ch))
            {
                return '\0';
            }

            return ch;
        }

        /// <summary>
        /// The limit is checked against the UTF-8 byte count of the existing text, not its
        /// characters, and the new character is neither upper-cased nor counted: with maxLength 10,
        /// five 'é' (10 bytes) reject everything, while a 9-byte text still accepts one more
        /// character of any size.
        /// </summary>
        public static char InputValidationTextWithLength(string text, int pos, char ch, int maxLength)
        {
            if (char.IsControl(ch) || ch == '\'' || ch == '"' || ch == '\\')
            {
                return '\0';
            }

            int byteCount = Encoding.UTF8.GetByteCount(text);

            if (byteCount >= maxLength)
            {
                return '\0';
            }

            return ch;
        }

        public static bool IsASCIITextCharacter(char ch)
        {
            // Space (0x20) through tilde (0x7E), underscore excluded: letters, digits, punctuation
            // and space.
            return ' ' <= ch && ch <= '~' && ch != '_';
        }

        /// <summary>
        /// Same as InputValidationNickName: the single character must pass AcceptableNameString and
        /// is then upper-cased.
        /// </summary>
        public static char InputValidationClanName(string text, int pos, char ch)
        {
            return AcceptableNameString(ch.ToString())
                       ? char.ToUpper(ch, CultureInfo.CurrentCulture)
                       : '\0';
        }

        public static char InputValidationBragMessage(string text, int pos, char ch)
        {
            // Checks one character: a regex word character (letters, digits and underscore,
            // Unicode included) or a space, period, comma, exclamation or question mark; it is not
            // upper-cased.
            return Regex.IsMatch(ch.ToString(CultureInfo.CurrentCulture), @"^[\w \.\,\!\?]+$") ? ch : '\0';
        }

        public static char InputValidationNickName(string text, int pos, char ch)
        {
            return AcceptableNameString(ch.ToString())
                       ? char.ToUpper(ch, CultureInfo.CurrentCulture)
                       : '\0';
        }

        /// <summary>
        /// Outside China mode every character must first be printable ASCII without underscore, and
        /// the regex then needs one or more word characters, so spaces, punctuation and the empty
        /// string fail. That leaves ASCII letters and digits outside China mode, and any Unicode
        /// word characters, underscore included, in China mode: ABC1 passes, A B fails.
        /// </summary>
        public static bool AcceptableNameString(string str)
        {
            if (!IsChinaSpecific())
            {
                for (int i = 0; i < str.Length; i++)
                {
                    if (!IsASCIITextCharacter(str[i]))
                    {
                        return false;
                    }
                }
            }

            return Regex.IsMatch(str, @"^\w+$");
        }

        public static string SanitizePlus(this string input)
        {
            // Turns the +0 that ToShortStringEx gives for zero with prefixPlus into a plain 0; any
            // other string is returned as is.
            return input == "+0" ? "0" : input;
        }

        /// <summary>
        /// Like ToShortString, but below 10000 it keeps one decimal for non-whole values and can
        /// prefix non-negative numbers with +. Above that, 1234567 gives exponent 2 and 1.234567,
        /// printed as 1.23M; the scaled value is not rounded before the exponent is chosen.
        /// </summary>
        public static string ToShortStringEx(this double number, bool prefixPlus = false)
        {
            TempBuffer.Length = 0;
            if (prefixPlus && number >= 0)
            {
                TempBuffer.Append("+");
            }
            if (Math.Abs(number) < 10000)
            {
                // 1234 -> 1,234
                // 123.456 -> 123.5
                // 12.3456 -> 12.3
                // 1000.24 -> 1,000.2
                return Math.Abs(number - (long)number) < 0.0001 ? TempBuffer.AppendFormat("{0:n0}", number).ToString() : TempBuffer.AppendFormat("{0:n1}", number).ToString();
            }
            if (number < 0)
            {
                TempBuffer.Append("-");
                number = -number;
            }

            // The cast truncates the base-1000 logarithm to the suffix index: 50000 gives about
            // 1.57, so exponent 1.
            int exp = (int)(Math.Log(number) / Math.Log(1000));

            //divide by that number
            TempBuffer.AppendFormat("{0:#,##.##}", number / Math.Pow(1000, exp));

            //add 'k', 'M'... etc
            if (exp >= 1)
            {
                TempBuffer.Append(ShortExpNames[exp-1]);
            }

            return TempBuffer.ToString();
        }

        public static string ToShortString(this double number)
        {
            TempBuffer.Length = 0;
            if (Math.Abs(number) < 10000)
            {
                // Small values become a grouped whole number without the buffer, e.g. 1234.6 gives
                // 1,235.
                return number.ToString("n0");
            }
            if (number < 0)
            {
                TempBuffer.Append("-");
                number = -number;
            }

            int exp = (int)(Math.Log(number) / Math.Log(1000));

            // The scaled value is rounded to two decimals and the exponent taken again from the
            // rounded number: 999,999 scales to 999.999, which rounds to 1000 and is rescaled to
            // 1,000,000 before the exponent is recomputed.
            double roundedNumber = Math.Round(number/Math.Pow(1000, exp), 2, MidpointRounding.AwayFromZero);
            number = roundedNumber*Math.Pow(1000, exp);
            exp = (int)(Math.Log(number) / Math.Log(1000));

            //divide by that number
            TempBuffer.AppendFormat("{0:#,##.##}", number / Math.Pow(1000, exp));

            //add 'k', 'M'... etc
            if (exp >= 1)
            {
                TempBuffer.Append(ShortExpNames[exp - 1]);
            }

            return TempBuffer.ToString();
        }

        public static string ToShortString(this int number)
        {
            return ToShortString((double)number);
        }

        public static string ToShortString(this long number)
        {
            return ToShortString((double)number);
        }

        public static string ToShortString(this float number)
        {
            return ToShortString((double)number);
        }

        public static void SetUIButtonState(GameObject go, UIButtonColor.State state)
        {
            var buttons = go.GetComponents<UIButton>();
            foreach (var btn in buttons)
            {
                btn.SetState(state, true);
            }
        }

        /// <summary>
        /// Builds a label from the runtime type name, keeping only the part after the last '/',
        /// plus /method when a method name is given: type Foo and method Bar give Foo/Bar, and a
        /// null object gives &lt;null&gt;.
        /// </summary>
        public static string GetFuncName(object obj, string method)
        {
            if (obj == null)
            {
                return "<null>";
            }

            string t = obj.GetType().ToString();
            int idx = t.LastIndexOf('/');
            if (idx > 0)
            {
                t = t.Substring(idx + 1);
            }
            return !string.IsNullOrEmpty(method) ? (t + "/" + method) : t;
        }

        /// <summary>
        /// Unless a MethodInfo is passed in, finds funcName, public or not, on the runtime type of
        /// the first T on go, then invokes it on every T there, with no arguments when value is
        /// null and with value as the only argument otherwise. A component whose type does not
        /// match raises TargetException, and the method is then looked up on its own type;
        /// components without it are skipped. The result, null when go has no T or nothing was
        /// found, feeds ExecuteAll.
        /// </summary>
        static public MethodInfo Execute<T>(MethodInfo method, GameObject go, string funcName, object value = null) where T : Component
        {
            T[] comps = go.GetComponents<T>();

            if (method == null && comps.Length > 0)
            {
                foreach (Component comp in comps)
                {
                    method = comp.GetType().GetMethod(funcName,
                                                      BindingFlags.Public |
                                                      BindingFlags.NonPublic |
                                                      BindingFlags.Instance);
                    break;
                }
            }

            if (method == null)
            {
                return null;
            }

            object[] obj = value == null ? null : new object[] { value };

            foreach (Component comp in comps)
            {
                try
                {
                    method.Invoke(comp, obj);
                }
                catch (TargetException) {
                                           MethodInfo own = comp.GetType().GetMethod(funcName,
                                                                                     BindingFlags.Public |
                                                                                     BindingFlags.NonPublic |
                                                                                     BindingFlags.Instance);
                                           if (own != null)
                                           {
                                               own.Invoke(comp, obj);
                                           }
                }
            }
            return method;
        }

        /// <summary>
        /// Walks the hierarchy depth-first, root before children and inactive children included,
        /// reusing the MethodInfo found at one level for the next; where none was found, each child
        /// looks it up again.
        /// </summary>
        static public void ExecuteAll<T>(GameObject root, string funcName, MethodInfo method, object value = null) where T : Component
        {
            method = Execute<T>(method, root, funcName, value);

            var transform = root.transform;
            for (int i = 0, imax = transform.childCount; i < imax; ++i)
            {
                ExecuteAll<T>(transform.GetChild(i).gameObject, funcName, method, value);
            }
        }

        public static void ExecuteAll<T>(GameObject root, string funcName, object value = null) where T : Component
        {
            ExecuteAll<T>(root, funcName, null, value);
        }

        public static void MarkAsChangedAllWidgets(GameObject root)
        {
            ExecuteAll<UIWidget>(root, "MarkAsChanged");
        }

        /// <summary>
        /// Refreshes in one call instead of waiting for the frame loop: widgets are invalidated,
        /// optionally started and updated, and only then are panels updated and late-updated, so
        /// panels run after every widget under root.
        /// </summary>
        public static void ImmediatelyCreateDrawCalls(GameObject root, bool callOnStart)
        {
            ExecuteAll<UIWidget>(root, "Invalidate", false);

            if (callOnStart)
            {
                ExecuteAll<UIWidget>(root, "OnStart");
            }

            ExecuteAll<UIWidget>(root, "Update");
            ExecuteAll<UIPanel>(root, "Update");
            ExecuteAll<UIPanel>(root, "LateUpdate");
        }

        /// <summary>
        /// Leaves the scroll object's active state as it found it, whether on or off.
        /// </summary>
        public static void UpdateScrollAndGrid(UIScrollView scroll, UIGrid grid)
        {
            // enable all objects
            var scrollActive = scroll.gameObject.activeSelf;
            scroll.gameObject.SetActive(true);

            // reposition
            grid.Reposition();

            // all objects are at correct place, need to apply offset
            scroll.ResetPosition();

            // disable all game objects if need
            scroll.gameObject.SetActive(scrollActive);
        }
    }
}
