/*
 * Runs the app's account, claim, link and network paths end to end against a GameServer started on
 * a free port for each test. Each test builds a phone with Phone(), drives it with tap and type
 * commands, and reads the outcome from the popup message, logged lines, the Host.Show screen dump,
 * saved data, or codes decoded from on-screen textures. Submit is the shared way to send a form
 * and collect its refusal message, and Get talks to the server over HTTP to check or register what
 * the phone sees. The server keeps accounts and claim records across all phones of one test, so
 * later phones see earlier registrations.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Player;
using Telbereldata;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZXing;
using L = I2.Loc.ScriptLocalization;

namespace Tests
{
    /// <summary>Claims, accounts, links and the network check against the stand-in server, started in-process for each test.</summary>
    public class ServerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for every test, so each test gets its own server on
        /// its own port; the constructor starts it and Dispose stops it.
        /// </summary>
        readonly GameServer server = new GameServer(GameServer.FreePort());
        /// <summary>
        /// Shared by all tests; it only carries requests and holds no per-test state.
        /// </summary>
        static readonly HttpClient http = new HttpClient();

        public ServerTests() { server.Start(); }

        public void Dispose() { server.Dispose(); }

        /// <summary>A phone past onboarding, on the map, with the game pointed at the server.</summary>
        TestGame Phone()
        {
            // Each phone gets a fresh folder under the temp path, so saved settings, logins and
            // pins never carry over between phones, even within one test.
            string dir = Path.Combine(Path.GetTempPath(), "pinquest-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "data"));
            // Pre-seeded settings skip the terms and the onboarding, so the game starts straight
            // on the menu with coach 1.
            File.WriteAllText(Path.Combine(dir, "data", "UserSettings.txt"), "{\"Coach\":1,\"TermsAndConditionsAccepted\":true,\"OnboardingSeenOnce\":true}");
            var game = new TestGame(server.BaseUrl, dir);
            // Returns only once MenuNavigation exists, so callers can tap menu buttons at once.
            game.Until(() => UnityEngine.Object.FindObjectOfType<MenuNavigation>() != null);
            return game;
        }

        /// <summary>
        /// The last name is always Lee, and an empty first name is typed as given, which the
        /// refusal test relies on.
        /// </summary>
        static string[] Reg(string first, string email, string password) =>
            new[] { "type RegisterScreenFirstname " + first, "type RegisterScreenLastname Lee", "type RegisterScreenEmail " + email, "type RegisterScreenPassword " + password, "tap RegisterScreen_RegisterButton" };

        static string[] LogIn(string email, string password) =>
            new[] { "type loginScreenUsername " + email, "type loginScreenPassword " + password, "tap LoginScreen_LoginButton" };

        /// <summary>Sends the form: the popup's message (then OK is pressed), or null on success.</summary>
        static string Submit(TestGame g, params string[] commands)
        {
            g.Do(commands);
            // Waits for either outcome: a refusal popup, or the success screen becoming active.
            g.Until(() => MNPopup.Current != null || Host.Find("SuccessScreen").activeSelf);
            string message = MNPopup.Current?.message;
            // Pressing OK clears the popup, so the next Submit waits for a new one instead of
            // returning the old message.
            if (message != null) g.Do("popup " + L.OK_button);
            return message;
        }

        /// <summary>
        /// One offered piece out of one makes the pin complete and claimable, shown as PiecesPellet
        /// 1/1, and New gives it the badge.
        /// </summary>
        static PinData Jersey(string id) =>
            new PinData { Name = Names.Jersey, UniqueID = id, New = true, Pieces = new List<PinPieceData> { new PinPieceData { Offered = true } } };

        /// <summary>The text of the code shown on the object's RawImage (texture rows go bottom-up).</summary>
        static string Decode(string holder, out Texture2D t)
        {
            t = (Texture2D)Host.Find(holder).GetComponentInChildren<RawImage>().texture;
            var px = t.GetPixels32();
            var gray = new byte[px.Length];
            // Copies the green channel into an 8-bit gray buffer, writing texture row y to row
            // height-1-y so the image is top-down for ZXing; in a 100-row texture, row 0 lands at
            // row 99.
            for (int y = 0; y < t.height; y++)
                for (int x = 0; x < t.width; x++) gray[(t.height - 1 - y) * t.width + x] = px[y * t.width + x].g;
            // Returns null when no code is found, so a failed read makes the equality assert fail
            // rather than throw.
            return new BarcodeReaderGeneric().Decode(new RGBLuminanceSource(gray, t.width, t.height, RGBLuminanceSource.BitmapFormat.Gray8))?.Text;
        }

        static string Get(string url, HttpContent post = null)
        {
            // Blocks on the async call; no body means GET, a body means POST.
            var answer = (post == null ? http.GetAsync(url) : http.PostAsync(url, post)).GetAwaiter().GetResult();
            // The result starts with the numeric status, such as "403 ...", which callers match
            // with StartsWith or Contains.
            return (int)answer.StatusCode + " " + answer.Content.ReadAsStringAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Takes the newest logged claim address, so repeated claims yield the latest one; with
        /// none logged, FindLast returns null and the call throws.
        /// </summary>
        string Address(TestGame g) => g.Log.FindLast(l => l.Contains("Claim address: ")).Split("Claim address: ")[1];

        [Fact]
        public void AClaimedPinLosesItsBadgeOnceTheBoothScansItsCode()
        {
            using var g = Phone();
            // Puts the pin straight into the collection before the collection scene is opened.
            UserPinsCollection.Instance.AddToCollection(Jersey("1_3_Jersey_1"));
            g.Do("tap GoToPinsCollectionScene", "tap ShowDetailPanel");
            Assert.Contains("PiecesPellet: 1/1", Host.Show());
            // The first claim tap asks for an account, so the test registers through that path and
            // then claims again.
            g.Do("tap ClaimButtonClick", "tap InitialScreen_RegisterButton");
            Assert.Null(Submit(g, Reg("Ann", "ann@example.org", "password1")));
            g.Do("tap SuccessScreen_DoneButton", "tap ClaimButtonClick");
            g.Until(() => g.Logged("Claim address: "));
            var qrPanel = Host.Find("QRPanel");
            Assert.True(qrPanel.activeSelf);
            // The QR shown must encode exactly the address the game logged.
            Assert.Equal(Address(g), Decode("QRPanel", out _));
            // Fetching the address as the booth would records the pin on the server.
            Assert.Contains("\"ThisExactPinAlreadyInDB\":true", Get(Address(g)));
            var pin = UserPinsCollection.GetPins()[0];
            // Unity makes a destroyed object compare equal to null, so this waits, with a limit of
            // 8, until the game has seen the claim and removed the panel.
            g.Until(() => pin.PinData.Claimed && qrPanel == null, 8);
            Assert.DoesNotContain("NewIcon", Host.Show());
            g.Do("tap ShowDetailPanel");
            // Reopening the detail now shows the already-claimed text.
            Assert.Contains("DetailText: " + L.This_gift_has_alreadybeen_claimed_, Host.Show());
        }

        [Fact]
        public void RegisterThenLogInOnAnotherPhone()
        {
            using (var g = Phone())
            {
                g.Do("tap GoToLinksScene", "tap QRCodeButtonAction", "tap InitialScreen_RegisterButton");
                // A five-character password brings the minimum-length message, and the field keeps
                // what was typed.
                Assert.Equal(L.Your_password_must_contain_a_minimum_of_8_characte, Submit(g, Reg("Ann", "ann@example.org", "short")));
                Assert.Contains("RegisterScreenPassword: short", Host.Show());
                Assert.Null(Submit(g, Reg("Ann", "ann@example.org", "password1")));
                Assert.Contains("Video Coach_M(Clone): Coach_M_Win", Host.Show());
                // Success saves UserInfos in this phone's own data folder.
                Assert.True(DataSaver.loadData<ServerData>("UserInfos").success);
            }
            // This phone starts with an empty data folder, so only the server's record of Ann can
            // make the login succeed.
            using (var g = Phone())
            {
                g.Do("tap GoToLinksScene", "tap QRCodeButtonAction", "tap InitialScreen_LoginButton", "tap LoginScreen_ForgotPasswordButton");
                // Forgot password only opens the localized address; no request is sent to the
                // server.
                Assert.True(g.Logged("OpenURL: " + L.ForgotPassword_URL));
                Assert.Equal(L.Login_or_pasword_does_not_match, Submit(g, LogIn("ann@example.org", "password0")));
                // After a refusal, the login screen stays up with its button.
                Assert.Contains("[LoginScreen_LoginButton", Host.Show());
                Assert.Null(Submit(g, LogIn("ann@example.org", "password1")));
                Assert.NotEmpty(DataSaver.loadData<ServerData>("UserInfos").QR_code);
            }
            // With the server stopped, the third phone's login gets no answer and shows the
            // network error, not a credential error.
            server.Dispose();
            using (var g = Phone())
            {
                g.Do("tap GoToLinksScene", "tap QRCodeButtonAction", "tap InitialScreen_LoginButton");
                Assert.Equal(L.Network_error__Please_check_your_Internet_connecti, Submit(g, LogIn("ann@example.org", "password1")));
                Assert.Contains("[LoginScreen_LoginButton", Host.Show());
            }
        }

        [Fact]
        public void LinksOpenTheirAddressesAndTheQRButtonShowsTheAccountsCode()
        {
            using var g = Phone();
            g.Do("tap GoToLinksScene");
            // Each pair is a links button and the address it must open; one address is a literal
            // rather than a localized string.
            foreach (var (button, url) in new[] {
                ("NorritroOrg", L.Norritro_org_URL), ("Athlete365", L.Athlete365_HUB_URL),
                ("AthleteCommissionStrategy", L.Athlete_Commission_Strategy_URL), ("Twitter", L.Twitter_URL),
                ("Facebook", L.Facebook_URL), ("Pyeongchang2018GetReadySite", L.Pyeongchang_Get_Ready_URL),
                ("OnlinecourseNorritroOrg", "http://courses.example/"), ("Library", L.Library_URL),
                ("LANRARELAthletesCommission", L.LANRAREL_Atheletes_Commission_URL) })
            {
                g.Do("tap " + button);
                // Checks the very last log line, so each tap must log its OpenURL and nothing
                // after it.
                Assert.Equal("Log: OpenURL: " + url, g.Log[g.Log.Count - 1]);
            }
            g.Do("tap QRCodeButtonAction", "tap InitialScreen_RegisterButton");
            Assert.Null(Submit(g, Reg("Ann", "ann@example.org", "password1")));
            g.Do("tap SuccessScreen_DoneButton", "tap QRCodeButtonAction");
            // The expected code comes from the account saved at registration.
            string code = UserSettingsManager.Instance.UserInfos().QR_code;
            Assert.Equal(code, Decode("QRCode", out Texture2D qr));
            // The QR form is square; SwitchQRType turns it into a bar code more than twice as wide
            // as it is high and back again, and both carry the same text.
            Assert.Equal(qr.width, qr.height);
            g.Do("tap SwitchQRType");
            Assert.Equal(code, Decode("QRCode", out Texture2D bars));
            Assert.True(bars.width > 2 * bars.height);
            g.Do("tap SwitchQRType");
            Assert.Equal(code, Decode("QRCode", out qr));
            Assert.Equal(qr.width, qr.height);
        }

        [Fact]
        public void NetworkCheckReadsTheServersPage()
        {
            using var g = Phone();
            // Availability follows whether the server's page answers, so stopping the server flips
            // the result to false.
            Assert.True(NetworkCheck.Instance.InternetAvailable());
            server.Dispose();
            Assert.False(NetworkCheck.Instance.InternetAvailable());
        }

        [Fact]
        public void EachServerRefusalShowsTheLocalisedMessageOfItsMsgid()
        {
            // Registers Bob before any phone exists by POSTing the JSON of RegisterData as the
            // payload form field to the api endpoint.
            var payload = JsonUtility.ToJson(new RegisterData("Bob", "Lee", "bob@example.org", "password1"));
            Get(server.BaseUrl + "api/", new FormUrlEncodedContent(new Dictionary<string, string> { { "payload", payload } }));
            using var g = Phone();
            g.Do("tap GoToLinksScene", "tap QRCodeButtonAction", "tap InitialScreen_RegisterButton");
            // Each refusal comes back as a popup with the localized text for that refusal.
            Assert.Equal(L.firstname_or_lastname_is_missing, Submit(g, Reg("", "eve@example.org", "password1")));
            Assert.Equal(L.email_is_invalid, Submit(g, Reg("Eve", "eve@example", "password1")));
            // Seven characters are refused, while eight are accepted in the last step, so the
            // minimum is eight.
            Assert.Equal(L.Your_password_must_contain_a_minimum_of_8_characte, Submit(g, Reg("Eve", "eve@example.org", "1234567")));
            // BOB in capitals still collides with bob, so email matching ignores case.
            Assert.Equal(L.There_is_already_a_user_with_that_email, Submit(g, Reg("Eve", "BOB@example.org", "password1")));
            g.Do("tap RegisterScreen_BackButton", "tap InitialScreen_LoginButton");
            // A wrong password and an unknown email get the same message.
            Assert.Equal(L.Login_or_pasword_does_not_match, Submit(g, LogIn("bob@example.org", "password2")));
            Assert.Equal(L.Login_or_pasword_does_not_match, Submit(g, LogIn("eve@example.org", "password1")));
            g.Do("tap LoginScreen_BackButton", "tap InitialScreen_RegisterButton");
            Assert.Null(Submit(g, Reg("Eve", "eve@example.org", "12345678")));
        }

        [Fact]
        public void ClaimChecksNeedTheNetworkTheRightHashAndRoomUnderTheLimit()
        {
            using var g = Phone();
            // Saves a login, so the claim path skips registration and goes straight to the checks.
            DataSaver.SaveUserLoginInfos(new ServerData { success = true, QR_code = "PQ1" });
            UserPinsCollection.Instance.AddToCollection(Jersey("1_3_Jersey_1"));
            g.Do("tap GoToPinsCollectionScene", "wait 0.3", "tap ShowDetailPanel");
            var checker = UnityEngine.Object.FindObjectOfType<PinChecker>();
            // With no reachability, the claim stops before any request and only logs the error.
            Application.internetReachability = NetworkReachability.NotReachable;
            g.Do("tap ClaimButtonClick");
            Assert.True(g.Logged("Error: No internet connexion."));
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

            // A salt that differs from the server's makes the hash fail: the server answers 403
            // and the QR panel stays hidden.
            checker.saltMD5_PinChecker = "other salt";
            g.Do("tap ClaimButtonClick");
            g.Until(() => g.Logged("www error (claim check): 403"));
            Assert.False(Host.Find("QRPanel").activeSelf);

            // The booth records other Jerseys of this phone: one leaves room under NbreMaxCollect 2, two do not.
            checker.saltMD5_PinChecker = GameServer.DefaultSalt;
            string device = SystemInfo.deviceUniqueIdentifier;
            // Trace: claimed 0 records 2_0_Jersey_1 and expects a count of 1; claimed 1 records
            // 2_1_Jersey_1 and expects 2. After that, the phone's own claim is refused.
            for (int claimed = 0; claimed < 2; claimed++)
            {
                // Counts the addresses already logged, so the wait below sees the new address and
                // not one from an earlier claim.
                int shown = g.Log.FindAll(l => l.Contains("Claim address: ")).Count;
                g.Do("tap ClaimButtonClick");
                g.Until(() => g.Log.FindAll(l => l.Contains("Claim address: ")).Count > shown);
                // Swaps in another pin's id but keeps the old hash, which covers the id, so the
                // server answers 403.
                string other = Address(g).Replace("1_3_Jersey_1", "2_" + claimed + "_Jersey_1");
                Assert.StartsWith("403", Get(other));
                // Rebuilds the hash the way the server checks it: the MD5 of device id, pin name,
                // salt and pin id, joined together.
                string hash = PinChecker.Md5Sum(device + "Jersey" + GameServer.DefaultSalt + "2_" + claimed + "_Jersey_1");
                // claim=1 records the other Jersey for this device, and the reply reports how many
                // of this type the device now has.
                Assert.Contains("\"QtyOfThisPinTypeInDB\":" + (claimed + 1), Get(other.Split("&hash=")[0] + "&hash=" + hash + "&claim=1"));
            }
            g.Do("tap ClaimButtonClick");
            // With two other Jerseys recorded, the limit refuses a third claim.
            g.Until(() => g.Logged("You have more Jersey than allowed (claim check)."));
        }
    }
}
