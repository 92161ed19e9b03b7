// Stand-in for the I2 Localization plug-in (namespace I2.Loc): the language table is
// Resources/I2Languages.csv (header "Term,<language>,...", a row per term), read through
// UnityEngine.Resources; the chosen language is remembered in PlayerPrefs.
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public delegate void OnLocalizeCallback();

    public static class LocalizationManager
    {
        const string PrefKey = "I2 Language";
        static List<string> languages;
        static Dictionary<string, string[]> terms;
        static string current;

        public static event OnLocalizeCallback OnLocalizeEvent;

        public static string CurrentLanguage
        {
            get { Load(); return current; }
            set { SetLanguageAndCode(value, null, true, false); }
        }

        /// <summary>Switches to a language the table has (else logs and keeps the current one);
        /// raises OnLocalizeEvent when it changes, or always when force is set.</summary>
        public static void SetLanguageAndCode(string language, string code, bool rememberLanguage = true, bool force = false)
        {
            // The code argument is never read in this stub, and no language code is kept; I2 also
            // records the code and exposes it as LocalizationManager.CurrentLanguageCode.
            Load();
            if (language == null || !languages.Contains(language))
            {
                Debug.LogWarning("Localization: no language \"" + language + "\" in the table");
                return;
            }
            if (rememberLanguage) { PlayerPrefs.SetString(PrefKey, language); PlayerPrefs.Save(); }
            if (language == current && !force) return;
            current = language;
            OnLocalizeEvent?.Invoke();
        }

        /// <summary>The term's text in the current language; an empty cell falls back to the
        /// table's first language; an unknown term gives the term itself (with a warning).</summary>
        public static string GetTranslation(string term)
        {
            Load();
            if (term == null) return null;
            if (!terms.TryGetValue(term, out var row))
            {
                Debug.LogWarning("Localization: missing term \"" + term + "\"");
                return term;
            }
            int i = languages.IndexOf(current);
            if (i >= 0 && i < row.Length && !string.IsNullOrEmpty(row[i])) return row[i];
            return row.Length > 0 ? row[0] : "";
        }

        /// <summary>Host-facing: forgets the loaded table, the current language and the event's
        /// subscribers, as a new start of the app would; the next use reloads the table and the
        /// language remembered in PlayerPrefs.</summary>
        public static void Reset() { languages = null; terms = null; current = null; OnLocalizeEvent = null; }

        static void Load()
        {
            if (languages != null) return;
            languages = new List<string>();
            terms = new Dictionary<string, string[]>();
            var asset = Resources.Load("I2Languages") as TextAsset;
            if (asset == null) Debug.LogError("Localization: Resources/I2Languages not found");
            else
            {
                var rows = ParseCsv(asset.text);
                if (rows.Count > 0)
                    for (int c = 1; c < rows[0].Count; c++) languages.Add(rows[0][c].Trim());
                for (int r = 1; r < rows.Count; r++)
                {
                    var f = rows[r];
                    if (f.Count == 0 || string.IsNullOrEmpty(f[0])) continue;
                    var row = new string[languages.Count];
                    for (int c = 0; c < row.Length; c++) row[c] = c + 1 < f.Count ? f[c + 1] : "";
                    terms[f[0].Trim()] = row;
                }
            }
            string saved = PlayerPrefs.GetString(PrefKey, "");
            current = languages.Contains(saved) ? saved : (languages.Count > 0 ? languages[0] : "");
        }

        // RFC 4180: fields separated by commas, rows by CRLF or LF; a quoted field may hold
        // commas, line breaks and doubled quotes.
        static List<List<string>> ParseCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false, any = false;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (quoted)
                {
                    if (ch != '"') field.Append(ch);
                    else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                    else quoted = false;
                }
                else if (ch == '"') { quoted = true; any = true; }
                else if (ch == ',') { row.Add(field.ToString()); field.Clear(); any = true; }
                else if (ch == '\r' || ch == '\n')
                {
                    if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
                    row = new List<string>(); field.Clear(); any = false;
                }
                else if (ch != '\uFEFF' || i > 0) { field.Append(ch); any = true; }
            }
            if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
            return rows;
        }
    }

    /// <summary>One property per term the game's scripts read.</summary>
    public static class ScriptLocalization
    {
        static string T(string term) => LocalizationManager.GetTranslation(term);
        public static string Account_is_locked => T("Account_is_locked");
        public static string Athlete365_HUB_URL => T("Athlete365_HUB_URL");
        public static string Athlete_Commission_Strategy_URL => T("Athlete_Commission_Strategy_URL");
        public static string Close => T("Close");
        public static string Collect_the_remaining_pieces_to_claim_your_pin => T("Collect_the_remaining_pieces_to_claim_your_pin");
        public static string Congratulation__you_can_claim_your_pin => T("Congratulation__you_can_claim_your_pin");
        public static string Congratulation__you_got_all_the_pieces_you_can_now => T("Congratulation__you_got_all_the_pieces_you_can_now");
        public static string Continue_the_quest => T("Continue_the_quest");
        public static string Facebook_URL => T("Facebook_URL");
        public static string ForgotPassword_URL => T("ForgotPassword_URL");
        public static string GPS_Unavailable => T("GPS_Unavailable");
        public static string LANRAREL_Atheletes_Commission_URL => T("LANRAREL_Atheletes_Commission_URL");
        public static string Library_URL => T("Library_URL");
        public static string Location_disabled_alert_box_message => T("Location_disabled_alert_box_message");
        public static string Location_is_disabled_alert_box_title => T("Location_is_disabled_alert_box_title");
        public static string Login_Error_alert_box_title => T("Login_Error_alert_box_title");
        public static string Login_or_pasword_does_not_match => T("Login_or_pasword_does_not_match");
        public static string Network_error__Please_check_your_Internet_connecti => T("Network_error__Please_check_your_Internet_connecti");
        public static string Norritro_org_URL => T("Norritro_org_URL");
        public static string OK_button => T("OK_button");
        public static string Only_one_last_missing_piece_for_a_complete_pin_tha => T("Only_one_last_missing_piece_for_a_complete_pin_tha");
        public static string Pyeongchang_Get_Ready_URL => T("Pyeongchang_Get_Ready_URL");
        public static string QuestionsFile => T("QuestionsFile");
        public static string Registration_Error_alert_box_title => T("Registration_Error_alert_box_title");
        public static string Settings => T("Settings");
        public static string There_is_already_a_user_with_that_email => T("There_is_already_a_user_with_that_email");
        public static string This_gift_has_alreadybeen_claimed_ => T("This_gift_has_alreadybeen_claimed_");
        public static string Twitter_URL => T("Twitter_URL");
        public static string Unable_to_create_the_user => T("Unable_to_create_the_user");
        public static string Your_password_must_contain_a_minimum_of_8_characte => T("Your_password_must_contain_a_minimum_of_8_characte");
        public static string email_is_invalid => T("email_is_invalid");
        public static string email_or_password_is_invalid => T("email_or_password_is_invalid");
        public static string firstname_or_lastname_is_missing => T("firstname_or_lastname_is_missing");
        public static string id_is_missing => T("id_is_missing");
        public static string token_is_missing => T("token_is_missing");
        public static string user_does_not_exist => T("user_does_not_exist");
    }

    /// <summary>Put on a static text: shows GetTranslation(Term) in the object's Text, on enable
    /// and at each language change.</summary>
    public class Localize : MonoBehaviour
    {
        public string Term;

        void OnEnable() { LocalizationManager.OnLocalizeEvent += OnLocalize; OnLocalize(); }
        void OnDisable() { LocalizationManager.OnLocalizeEvent -= OnLocalize; }

        public void OnLocalize()
        {
            if (this == null) { LocalizationManager.OnLocalizeEvent -= OnLocalize; return; }
            // Only a UnityEngine.UI.Text on the same object is updated here, and nothing happens
            // without one; I2's Localize component can also drive other targets, such as TextMesh
            // or TextMeshPro labels and sprites.
            var text = GetComponent<Text>();
            if (text != null && !string.IsNullOrEmpty(Term)) text.text = LocalizationManager.GetTranslation(Term);
        }
    }
}
