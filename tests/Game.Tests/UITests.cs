using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Game.Tests
{
	/// <summary>
	/// A Resources folder of the test's own: a copy of the game's, with the UI prefabs that the repository has no
	/// art for, written as JSON (stubs/UnityEngine/Prefab.cs).
	/// </summary>
	static class TestPrefabs
	{
		public const string MenuPath = "Test/Menu";

		/// <summary>
		/// The menu scene's ScreensManager with its boards and its camera (the UI's and the main one), the bottom board's
		/// buttons named as the tutorial finds them. The top board stays inactive: its own Start fills the currency
		/// counters and the bank's glow, which need art that isn't here.
		/// </summary>
		public const string Menu =
			"{'name':'Menu','components':[{'$type':'Zenmetor.ContractKiller3.ScreensManager','MenuMusicID':''," +
			"'GUIParent':'#GUI','TopBoard':'#TopBoard','BottomBoard':'#BottomBoard','ChatView':'#ChatView'}]," +
			"'children':[{'name':'GUI'},{'name':'Camera','tag':'MainCamera','components':[{'$type':'UnityEngine.Camera','_orthographic':true},{'$type':'UICamera'}]}," +
			"{'name':'TopBoard','active':false,'components':[{'$type':'Zenmetor.ContractKiller3.TopBoard','Title':'#TopBoard/Title'," +
			"'LvlLabel':'#TopBoard/Level','ExpProgressBar':'#TopBoard/Exp','BackButton':'#TopBoard/Back','BankButton':'#TopBoard/Bank'," +
			"'SettingsButton':'#TopBoard/Settings','ThirdCurrencyIcon':'#TopBoard/TC'}],'children':[{'name':'TC'}," +
			"{'name':'Title','components':[{'$type':'UILabel'},{'$type':'LabelLocalization'}]}," +
			"{'name':'Level','components':[{'$type':'UILabel'},{'$type':'LabelLocalization'}]}," +
			"{'name':'Exp','components':[{'$type':'UISlider'}]},{'name':'Back','components':[{'$type':'UIWidget'}]}," +
			"{'name':'Bank','components':[{'$type':'Zenmetor.ContractKiller3.LockableButton'},{'$type':'Zenmetor.UIAnimation.UIAnimationAutoPlay'}]}," +
			"{'name':'Settings','components':[{'$type':'Zenmetor.ContractKiller3.LockableButton'}]}]}," +
			"{'name':'BottomBoard','components':[{'$type':'Zenmetor.ContractKiller3.BottomBoard'}],'children':[" +
			"{'name':'0. ButtonHome','components':[{'$type':'UIWidget'},{'$type':'UnityEngine.BoxCollider'},{'$type':'UIButton','onClick':[{'_target':'#BottomBoard','_methodName':'OnHomeTapped'}]}]}," +
			"{'name':'1. ButtonStore','components':[{'$type':'UIWidget'},{'$type':'UnityEngine.BoxCollider'},{'$type':'UIButton','onClick':[{'_target':'#BottomBoard','_methodName':'OnStoreTapped'}]}]}," +
			"{'name':'3. ButtonBaseManagment','components':[{'$type':'UIWidget'},{'$type':'UnityEngine.BoxCollider'},{'$type':'UIButton','onClick':[{'_target':'#BottomBoard','_methodName':'OnBaseTapped'}]}]}," +
			"{'name':'5. ButtonPVP','components':[{'$type':'UIWidget'},{'$type':'UnityEngine.BoxCollider'},{'$type':'UIButton','onClick':[{'_target':'#BottomBoard','_methodName':'OnPVPTapped'}]}]}," +
			"{'name':'7. ButtonCampaign','components':[{'$type':'UIWidget'},{'$type':'UnityEngine.BoxCollider'},{'$type':'UIButton','onClick':[{'_target':'#BottomBoard','_methodName':'OnCampaignTapped'}]}]}]}," +
			"{'name':'ChatView','components':[{'$type':'Zenmetor.ContractKiller3.ChatView'}]}]}";

		public const string TutorialHUDPath = "Test/TutorialHUD";

		/// <summary>
		/// The level HUD's scene object of the tutorial: its message, elements, touch input and focus (the hands are
		/// left out: they play animation clips, which are art).
		/// </summary>
		public const string TutorialHUD =
			"{'name':'TutorialHUD','components':[{'$type':'Zenmetor.ContractKiller3.TutorialHUD','Message':'#Message','Elements':'#'," +
			"'TouchInput':'#TouchInput','Focus':'#Focus'},{'$type':'Zenmetor.ContractKiller3.TutorialElements'}],'children':[" +
			"{'name':'Message','active':false,'components':[{'$type':'Zenmetor.ContractKiller3.GUIMessage','Label':'#Message/Label'}]," +
			"'children':[{'name':'Label','components':[{'$type':'UILabel'},{'$type':'LabelLocalization'}]}]}," +
			"{'name':'TouchInput','components':[{'$type':'Zenmetor.ContractKiller3.TutorialTouchInput'},{'$type':'UnityEngine.BoxCollider'}]}," +
			"{'name':'Focus','active':false,'components':[{'$type':'Zenmetor.ContractKiller3.TutorialFocus'}]}]}";

		/// <summary>
		/// Points Resources.Load at a copy of the game's Resources with the given prefabs (path, JSON, path, JSON...).
		/// EngineHost.Reset goes back to the game's own folder.
		/// </summary>
		public static void Use(params string[] pathsAndJson)
		{
			string root = Path.Combine(Path.GetTempPath(), "game-test-resources-" + Guid.NewGuid().ToString("N"));
			Copy(Path.Combine(AppContext.BaseDirectory, "Resources"), root);
			for (int i = 0; i < pathsAndJson.Length; i += 2)
			{
				string file = Path.Combine(root, pathsAndJson[i] + ".prefab");
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				File.WriteAllText(file, pathsAndJson[i + 1]);
			}
			EngineHost.ResourcesPath = root;
		}

		/// <summary>
		/// Boots the game as TestGame.Boot does, with the main tutorial skipped (it would lead the menu itself), on
		/// the saved data of dataPath (null: a new folder), so a second boot with it is a restart of the game.
		/// </summary>
		public static void BootWithoutTutorial(string dataPath)
		{
			TestGame.Reset();
			if (dataPath != null)
				EngineHost.PersistentDataPath = dataPath;
			Env.flags.Set(EnvFlags.SkipTutorial);
			new GameObject("Env").AddComponent<EnvComponent>();
			TestGame.RunUntil(() => Env.flags.Has(EnvFlags.GameStarted), 600);
		}

		/// <summary>
		/// Opens the menu on the screen T (LandingScreen under it for Back) and runs frames until it is shown.
		/// </summary>
		public static ScreensManager OpenMenu<T>() where T : BaseScreen
		{
			ScreensManager.StartFrom<T>();
			Open<T>(() => Utils.LoadAndInstantiate(MenuPath));
			return ScreensManager.Instance;
		}

		/// <summary>A tap on the object: NGUI sends OnClick to the one whose collider was touched.</summary>
		public static void Tap(GameObject button)
		{
			button.SendMessage("OnClick");
		}

		/// <summary>
		/// Taps what opens the menu's screen T (or makes the menu scene's menu, which opens on it) and runs frames
		/// until it is shown and has started.
		/// </summary>
		public static T Open<T>(Action tap) where T : BaseScreen
		{
			tap();
			TestGame.RunUntil(() => ScreensManager.Exists() && ScreensManager.Instance.GetCurrentScreen() is T && ScreensManager.Instance.IsSwitchEnabled, 30);
			EngineHost.RunFrame();
			return (T)ScreensManager.Instance.GetCurrentScreen();
		}

		/// <summary>
		/// The store on the category, as the player opens it: the bottom board's store button, then the category's plate.
		/// </summary>
		public static StoreScreen OpenStore(ScreensManager menu, string categoryId)
		{
			CategoryPlate plate = Open<StoreCategoriesScreen>(menu.BottomBoard.OnStoreTapped).GetComponentsInChildren<CategoryPlate>()
				.Single(p => p.CategoryRefId == categoryId);
			return Open<StoreScreen>(() => Tap(plate.gameObject));
		}

		/// <summary>
		/// The equipment store, as the player opens it: the bottom board's store button, then the consumables' plate.
		/// </summary>
		public static EquipmentStoreScreen OpenEquipmentStore(ScreensManager menu)
		{
			CategoryPlate consumables = Open<StoreCategoriesScreen>(menu.BottomBoard.OnStoreTapped).GetComponentsInChildren<CategoryPlate>()
				.Single(p => p.CategoryRefId == "consumables");
			return Open<EquipmentStoreScreen>(() => Tap(consumables.gameObject));
		}

		static void Copy(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from))
				File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
			foreach (string dir in Directory.GetDirectories(from))
				Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
		}
	}

	public class UITests
	{
		#region Modal dialogs

		[Fact]
		public void ModalDialogsParentDrawsTheLastShownDialogAboveTheOthers()
		{
			TestGame.Reset();
			try
			{
				ModalDialogsParent parent = new GameObject("Dialogs").AddComponent<ModalDialogsParent>();
				ModalDialog first = NewDialog("First");
				ModalDialog second = NewDialog("Second");

				parent.Show(first);
				parent.Show(second);
				Assert.True(parent.AreAny);
				Assert.Same(parent.transform, second.transform.parent);
				Assert.True(Depth(second) > Depth(first));

				// Shown again, the first comes back on top.
				parent.Show(first);
				Assert.True(Depth(first) > Depth(second));

				parent.Hide(first);
				Assert.False(first.gameObject.activeSelf);
				Assert.True(parent.AreAny);
				parent.Hide(second);
				Assert.False(parent.AreAny);

				// A destroyed dialog no longer counts as shown.
				parent.Show(second);
				UnityEngine.Object.Destroy(second.gameObject);
				EngineHost.RunFrame();
				Assert.False(parent.AreAny);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void StandardDialogButtonsOfItsLayoutRunTheirActionOnceAndCloseIt()
		{
			try
			{
				// The dialogs' host (Singleton) starts the sound manager from the game's settings.
				TestGame.Boot();
				int yes = 0, no = 0;
				StandardDialog dialog = StandardDialog.CreateYesNo("Title", "Sure?", () => yes++, () => no++);
				Assert.Equal("Sure?", dialog.Text.currentText);
				Assert.True(dialog.IsVisible());

				// Only Yes and No are shown.
				Assert.False(dialog.ButtonOK.activeSelf);
				Assert.False(dialog.Button1.activeSelf);
				Assert.True(dialog.ButtonYes.activeSelf);

				Press(dialog.ButtonNo);
				Press(dialog.ButtonNo);
				Press(dialog.ButtonYes);
				EngineHost.RunFrame();
				Assert.Equal(1, no);
				Assert.Equal(0, yes);
				Assert.True(dialog == null);

				int first = 0, second = 0;
				dialog = StandardDialog.CreateTwoButton("Title", "Which?", () => first++, () => second++, "Left", "Right");
				Assert.Equal("Left", dialog.Button1Label.currentText);
				Assert.Equal("Right", dialog.Button2Label.currentText);
				Assert.False(dialog.ButtonYes.activeSelf);
				Press(dialog.Button2);
				EngineHost.RunFrame();
				Assert.Equal(0, first);
				Assert.Equal(1, second);
				Assert.True(dialog == null);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void ADialogWithoutItsPrefabOrContentIsNotMade()
		{
			TestGame.Reset();
			try
			{
				Assert.Null(ModalDialog.CreateFrom("Test/NoDialog"));

				TestPrefabs.Use("GUI/Common/Prefabs/StandardDialog", "{'name':'StandardDialog','components':[{'$type':'UIPanel'}]}");
				Assert.Null(StandardDialog.CreateOK("Title", "No content"));
				EngineHost.RunFrame();
				Assert.Null(GameObject.Find("StandardDialog(Clone)"));
				Assert.Null(UnityEngine.Object.FindObjectOfType<ModalDialog>());
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void TheBackKeyPressesTheOpenDialogsNoAndWithNothingOpenAsksToQuit()
		{
			TestGame.Boot();
			try
			{
				int noes = 0;
				StandardDialog.CreateYesNo("Title", "Sure?", () => Assert.Fail("yes pressed"), () => noes++);
				PressBack();
				Assert.Equal(1, noes);
				Assert.Null(GameObject.Find("StandardDialog(Clone)"));

				PressBack();
				StandardDialog prompt = UnityEngine.Object.FindObjectOfType<StandardDialog>();
				Assert.Equal("Exit Game", prompt.Title.nonLocalizedText);
				Press(prompt.Button1);
				Assert.True(EngineHost.QuitRequested);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		/// <summary>The device's back key, pressed and released: the game acts on the release.</summary>
		static void PressBack()
		{
			Input.PressKey(KeyCode.Escape);
			EngineHost.RunFrame();
			EngineHost.RunFrame();
		}

		static ModalDialog NewDialog(string name)
		{
			ModalDialog dialog = new GameObject(name).AddComponent<ModalDialog>();
			new GameObject("Panel").AddComponent<UIPanel>().transform.parent = dialog.transform;
			return dialog;
		}

		static int Depth(ModalDialog dialog)
		{
			return dialog.GetComponentInChildren<UIPanel>().depth;
		}

		/// <summary>A click on the prefab's button: its trigger runs the dialog's handler.</summary>
		static void Press(GameObject button)
		{
			button.GetComponent<UIEventTrigger>().OnClick();
		}

		#endregion

		#region UI elements and screens

		[Fact]
		public void ScreensManagerSwitchesScreensGoesBackAndReusesTheCachedScreen()
		{
			try
			{
				TestPrefabs.BootWithoutTutorial(null);
				TestPrefabs.Use(TestPrefabs.MenuPath, TestPrefabs.Menu);

				// Opened deep, the settings screen has the landing screen to go back to.
				ScreensManager menu = TestPrefabs.OpenMenu<SettingsScreen>();
				BaseScreen settings = menu.GetCurrentScreen();
				Assert.Same(menu.GUIParent, settings.transform.parent);
				Assert.True(menu.TopBoard.BackButton.activeSelf);

				// A screen of the bottom board starts a new history and selects its button.
				Switch(menu, m => m.SwitchTo<StoreCategoriesScreen>());
				BaseScreen store = menu.GetCurrentScreen();
				Assert.IsType<StoreCategoriesScreen>(store);
				Assert.Equal(BottomBoard.Category.Store, menu.BottomBoard.Selected);
				Assert.False(menu.TopBoard.BackButton.activeSelf);
				Assert.True(settings == null);

				// Left, the store is kept inactive for its next visit; switching to the screen shown adds no history.
				Switch(menu, m => m.SwitchTo<SettingsScreen>());
				Switch(menu, m => m.SwitchTo<SettingsScreen>());
				Assert.False(store == null);
				Assert.False(store.gameObject.activeSelf);
				Assert.Same(UIElement.manager.transform, store.transform.parent);

				Switch(menu, m => m.GoBack());
				Assert.Same(store, menu.GetCurrentScreen());
				Assert.True(store.IsActive());
				Assert.Same(menu.GUIParent, store.transform.parent);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void TheMenuOpensOnTheLandingScreenWithThePlayersStateAndEachScreenOpensFromItsButton()
		{
			try
			{
				TestPrefabs.BootWithoutTutorial(null);
				TestPrefabs.Use(TestPrefabs.MenuPath, TestPrefabs.Menu);

				// The menu scene starts on the landing screen: the supply and base panels show the player's state, the
				// weapons panel the equipped sniper rifle.
				LandingScreen landing = TestPrefabs.Open<LandingScreen>(() => Utils.LoadAndInstantiate(TestPrefabs.MenuPath));
				ScreensManager menu = ScreensManager.Instance;
				Assert.Equal("0", landing.faucetsCountLabel.nonLocalizedText);
				Assert.Equal("100", landing.faucetsMaxLabel.nonLocalizedText);
				Assert.Equal("Tier 1 base", landing.BaseNameLabel.nonLocalizedText);
				Assert.Equal("100", landing.BasePowerLabel.nonLocalizedText);
				Assert.Equal("Sniper rifle", ((WeaponPlate)landing.WeaponPanel.GetPlateForType(WeaponType.Sniper)).Name.nonLocalizedText);

				// The store's category plate opens the store on its category; Back leads to the categories.
				StoreScreen store = TestPrefabs.OpenStore(menu, "weapons_assault");
				Assert.Equal("LID_CATEGORY_ASSAULT", store.TopPanelTitle);
				Assert.IsType<StoreScreenContentWeapon>(store.GetCurrentStoreScreenContent());
				TestPrefabs.Open<StoreCategoriesScreen>(menu.GoBack);

				TestPrefabs.Open<SettingsScreen>(menu.TopBoard.OnSettingsTapped);
				TestPrefabs.Open<CraftCategoriesScreen>(menu.BottomBoard.OnCraftTapped);
				// The base's plate opens the base's upgrades.
				BaseCategoriesScreen categories = TestPrefabs.Open<BaseCategoriesScreen>(menu.BottomBoard.OnBaseTapped);
				UpgradesScreen upgrades = TestPrefabs.Open<UpgradesScreen>(() => TestPrefabs.Tap(categories.BasePlate.gameObject));
				Assert.Equal("Tier 1 base", upgrades.Name.nonLocalizedText);

				// The landing screen's outfit button opens the outfits' store, Back the landing screen again.
				TestPrefabs.Open<LandingScreen>(menu.BottomBoard.OnHomeTapped);
				BodySkinStoreScreen skins = TestPrefabs.Open<BodySkinStoreScreen>(() => TestPrefabs.Tap(landing.SkinStoreButton.InactiveLTOState));
				Assert.Equal(new[] { "Operative", "Agent" }, skins.GetComponentsInChildren<BodySkinItemPlate>().Select(p => p.NameLabelLocalization.nonLocalizedText));
				Assert.Same(landing, TestPrefabs.Open<LandingScreen>(menu.GoBack));

				// With a drone, the drone screen's fuse button opens the fuse screen with the drone's parts.
				Env.store.AddStoreItemGeneric(Env.play.reference.Get<StoreItemRef>("si_drone_01"), false, false, EventSource.Store);
				TestPrefabs.Open<BaseCategoriesScreen>(menu.BottomBoard.OnBaseTapped);
				SupportDroneScreen drone = TestPrefabs.Open<SupportDroneScreen>(() => TestPrefabs.Tap(categories.DronesPlate.gameObject));
				FuseItemsScreen fuse = TestPrefabs.Open<FuseItemsScreen>(() => TestPrefabs.Tap(drone.FuseButton.gameObject));
				FuseItemPlate part = Assert.Single(fuse.Plates);
				Assert.Equal("5", part.AmountMaxLabel.nonLocalizedText);
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void UIElementOfAMissingOrForeignPrefabIsNullAndRemoveTakesItsAttachedElementsAlong()
		{
			TestGame.Reset();
			try
			{
				const string elementJson = "{'name':'Element','components':[{'$type':'Zenmetor.ContractKiller3.UIElement'}]}";
				TestPrefabs.Use("Test/Element", elementJson, "Test/NotAnElement", "{'name':'NotAnElement'}");

				Assert.Null(UIElement.Create<UIElement>("Test/Missing"));
				Assert.Null(UIElement.Create<UIElement>("Test/NotAnElement"));

				Transform parent = new GameObject("Parent").transform;
				UIElement panel = UIElement.CreateNGUI<UIElement>("Test/Element", parent);
				UIElement side = UIElement.Create<UIElement>("Test/Element");
				Assert.True(panel.IsActive());
				Assert.Same(parent, panel.transform.parent);
				panel.AttachElement(side);

				panel.Remove();
				EngineHost.RunFrame();
				Assert.True(panel == null);
				Assert.True(side == null);
				Assert.Null(GameObject.Find("NotAnElement(Clone)"));
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void MusicTurnedOffWithTheSettingsScreensToggleGoesSilentAndStaysOffAfterARestart()
		{
			try
			{
				TestPrefabs.BootWithoutTutorial(null);
				string data = EngineHost.PersistentDataPath;
				TestPrefabs.Use(TestPrefabs.MenuPath, TestPrefabs.Menu);
				SettingsSelectors selectors = TestPrefabs.Open<SettingsScreen>(TestPrefabs.OpenMenu<LandingScreen>().TopBoard.OnSettingsTapped).SettingsSelectors;
				Assert.True(selectors.Music.value);
				TestPrefabs.Tap(selectors.Music.gameObject);
				Assert.Equal(0f, Zenmetor.SoundManager.SoundManager.Instance.VolumeMusic);
				Assert.Equal(1f, Zenmetor.SoundManager.SoundManager.Instance.VolumeSounds);
				EngineHost.RunFrame();

				TestGame.Quit();
				TestPrefabs.BootWithoutTutorial(data);
				Assert.Equal(0f, Zenmetor.SoundManager.SoundManager.Instance.VolumeMusic);
				TestPrefabs.Use(TestPrefabs.MenuPath, TestPrefabs.Menu);
				selectors = ((SettingsScreen)TestPrefabs.OpenMenu<SettingsScreen>().GetCurrentScreen()).SettingsSelectors;
				Assert.Equal(new[] { false, true }, new[] { selectors.Music.value, selectors.Sounds.value });
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void TheLandingScreensTrapsInfoOpensAndClosesAndItsNicknameRenamesThePlayer()
		{
			try
			{
				TestPrefabs.BootWithoutTutorial(null);
				TestPrefabs.Use(TestPrefabs.MenuPath, TestPrefabs.Menu);
				Transform landing = TestPrefabs.OpenMenu<LandingScreen>().GetCurrentScreen().transform;
				TestPrefabs.Tap(landing.Find("TrapsInfo").gameObject);
				TrapsInformationDialog info = Assert.Single(UnityEngine.Object.FindObjectsOfType<TrapsInformationDialog>());
				TestPrefabs.Tap(info.transform.Find("CloseButton").gameObject);

				TestPrefabs.Tap(landing.Find("Nickname").gameObject);
				NicknameDialog rename = Assert.Single(UnityEngine.Object.FindObjectsOfType<NicknameDialog>());
				EngineHost.RunFrame();
				rename.InputControl.value = "Newname";
				TestPrefabs.Tap(rename.transform.Find("ButtonOK").gameObject);
				TestGame.RunUntil(() => rename == null, 10);
				Assert.Equal("Newname", Env.play.rules.gameState.nickname);
				Assert.Null(UnityEngine.Object.FindObjectOfType<TrapsInformationDialog>());
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		static void Switch(ScreensManager menu, Action<ScreensManager> switching)
		{
			switching(menu);
			TestGame.RunUntil(() => menu.IsSwitchEnabled, 30);
			EngineHost.RunFrame();
		}

		#endregion

		#region HUD messages

		[Fact]
		public void GUIMessageShowsTheHigherPriorityUntilItsLifetimeEndsOrItIsNoLongerActual()
		{
			TestGame.Reset();
			try
			{
				GUIMessage box = new GameObject("Message").AddComponent<GUIMessage>();
				GameObject label = new GameObject("Label");
				label.AddComponent<UILabel>();
				box.Label = label.AddComponent<LabelLocalization>();
				label.transform.parent = box.transform;

				Send("Objective", 2, 1f, null);
				Send("Hint", 1, 10f, null);
				Assert.Equal("Objective", box.Label.currentText);
				Assert.True(box.gameObject.activeSelf);

				RunSeconds(1.1f);
				Assert.False(box.gameObject.activeSelf);

				bool actual = true;
				Send("Hint", 1, 10f, () => actual);
				RunSeconds(1f);
				Assert.True(box.gameObject.activeSelf);
				Assert.Equal("Hint", box.Label.currentText);
				actual = false;
				EngineHost.RunFrame();
				Assert.False(box.gameObject.activeSelf);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		static void Send(string text, int priority, float lifeTime, Func<bool> isActual)
		{
			GameMessenger.Get<Zenmetor.Messages.MessageShowHUDMessage>().Send(
				new GUIMessage.Message { message = text, priority = priority, lifeTime = lifeTime, isActual = isActual });
		}

		static void RunSeconds(float seconds)
		{
			float end = Time.time + seconds;
			while (Time.time < end)
				EngineHost.RunFrame();
		}

		#endregion

		#region Events and offers

		[Fact]
		public void ANewVIPEventIsAnnouncedOnceInTheMenuAlsoAfterARestart()
		{
			try
			{
				TestPrefabs.BootWithoutTutorial(null);
				string data = EngineHost.PersistentDataPath;
				StartVIPEventAndOpenMenu();

				Env.events.TryShowNewVIPEventPopup();
				VIPEventDetailsDialog[] shown = UnityEngine.Object.FindObjectsOfType<VIPEventDetailsDialog>();
				Assert.Single(shown);
				TestPrefabs.Tap(shown[0].transform.Find("Button").gameObject);
				EngineHost.RunFrame();
				Env.events.TryShowNewVIPEventPopup();
				Assert.Empty(UnityEngine.Object.FindObjectsOfType<VIPEventDetailsDialog>());

				TestGame.Quit();
				TestPrefabs.BootWithoutTutorial(data);
				StartVIPEventAndOpenMenu();
				Env.events.TryShowNewVIPEventPopup();
				Assert.Empty(UnityEngine.Object.FindObjectsOfType<VIPEventDetailsDialog>());
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void HardCurrencySpentInTheVIPEventReachesItsGoalsWhoseRewardsTheMenuGivesWithTheNewLevelAndTheEventScreenShowsObtainedAndOpensTheDetails()
		{
			try
			{
				TestPrefabs.BootWithoutTutorial(null);
				StartVIPEventAndOpenMenu();
				var rules = Env.play.rules;
				rules.AddCurrency(300, CountableItemType.hc, EventSource.Game, false);
				long sc = rules.SoftCurrency;

				// 210 hc spent in the store pass the goals of 100 and 200 hc, the last of VIP level 1:
				// back in the menu the server verifies them, and their rewards (500 and 1000 sc) and
				// VIP level 2 are shown.
				Env.play.TryToBuy(Env.play.reference.Get<StoreItemRef>("si_skin_agent"), CountableItemType.hc, 150, true, Env.play.BuyBodySkin);
				Env.play.TryToBuy(Env.play.reference.Get<StoreItemRef>("si_w_heavy_01"), CountableItemType.hc, 60, true, Env.play.BuyWeapon);
				TestGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<VIPEventNewLevelDialog>() != null, 30);
				Assert.Equal(sc + 500 + 1000, rules.SoftCurrency);
				Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<VIPEventRewardDialog>().Length);
				VIPEventNewLevelDialog newLevel = UnityEngine.Object.FindObjectOfType<VIPEventNewLevelDialog>();
				Assert.Equal("VIP level 2", newLevel.Title.nonLocalizedText);
				Assert.Equal("You reached VIP level 2!", newLevel.Congrats.nonLocalizedText);
				Assert.Empty(rules.gameState.PlayerData.PendingVIPEventRewards);

				// Its view opens the VIP event screen on the event's goals.
				VIPEventScreen screen = TestPrefabs.Open<VIPEventScreen>(() => TestPrefabs.Tap(newLevel.transform.Find("ViewEventButton").gameObject));
				Assert.Equal("VIP event", screen.EventName.currentText);
				Assert.Equal("210", screen.HCSpent.currentText);
				Assert.Equal("190", screen.HCToNextReward.currentText);
				Assert.Equal("2", screen.VIPLevel.currentText);
				// A plate and a score marker per goal: the two reached are obtained; the third, the energy weapon
				// of VIP level 2, still shows its badge.
				VIPEventRewardPlate[] goals = screen.RewardsGrid.GetComponentsInChildren<VIPEventRewardPlate>();
				Assert.Equal(new[] { true, true, false }, Array.ConvertAll(goals, goal => goal.Obtained.activeSelf));
				VIPEventWeaponRewardPlate weapon = Assert.IsType<VIPEventWeaponRewardPlate>(goals[2]);
				Assert.Equal("Pulse rifle", weapon.NameLabel.currentText);
				Assert.Equal("VIP 2", weapon.BadgeText.currentText);
				Assert.Equal(new[] { "100", "200", "400" }, Array.ConvertAll(screen.ScoresGrid.GetComponentsInChildren<VIPEventScorePlate>(), score => score.Amount.currentText));

				// The weapon's details show it; their exit closes them. The event's details open from the screen.
				TestPrefabs.Tap(weapon.transform.Find("DetailsButton").gameObject);
				VIPEventWeaponDetailsDialog details = Assert.Single(UnityEngine.Object.FindObjectsOfType<VIPEventWeaponDetailsDialog>());
				Assert.Equal("Pulse rifle", details.Name.currentText);
				Assert.Equal("250", details.Power.currentText);
				Assert.Equal(new[] { true, false }, new[] { details.WeaponBlock.activeSelf, details.Exclusive.activeSelf });
				TestPrefabs.Tap(details.transform.Find("ButtonExit").gameObject);
				TestPrefabs.Tap(screen.transform.Find("DetailsButton").gameObject);
				EngineHost.RunFrame();
				Assert.Null(UnityEngine.Object.FindObjectOfType<VIPEventWeaponDetailsDialog>());
				Assert.Single(UnityEngine.Object.FindObjectsOfType<VIPEventDetailsDialog>());
				Assert.Equal(0, EngineHost.ExceptionCount);
			}
			finally
			{
				TestGame.Quit();
			}
		}

		/// <summary>
		/// Finishing its mission starts the VIP event; out of the menu it is not announced yet.
		/// </summary>
		static void StartVIPEventAndOpenMenu()
		{
			TestPrefabs.Use(TestPrefabs.MenuPath, TestPrefabs.Menu);
			Zenmetor.ContractKiller3.Game.Server.PlayRulesVIPEvent.CheckForVIPEventsForMission(Env.play.rules,
				Env.play.reference.Get<MissionRef>("Mission_3"), Env.serverTime.UtcNow);
			Assert.NotNull(Env.play.rules.RefreshAndGetCurrentVIPEvent());

			Env.events.TryShowNewVIPEventPopup();
			Assert.Null(UnityEngine.Object.FindObjectOfType<VIPEventDetailsDialog>());
			TestPrefabs.OpenMenu<SettingsScreen>();
		}

		[Fact]
		public void ALevelUpStartsTheLimitedTimeOfferForItsDuration()
		{
			try
			{
				TestGame.Boot();
				TimeSpan timeLeft;
				Assert.False(Env.offers.HasActualLimitedTimeOffer(out timeLeft));

				Env.play.rules.AddExperience(100, Env.serverTime.UtcNow);
				Assert.Equal(2, Env.play.rules.GetPlayerLevel());

				Assert.True(Env.offers.HasActualLimitedTimeOffer(out timeLeft));
				Assert.Equal("lto_starter", Env.offers.GetActiveLimitedTimeOffer().id);
				Assert.InRange(timeLeft, TimeSpan.FromHours(24) - TimeSpan.FromMinutes(1), TimeSpan.FromHours(24));
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void ALimitedTimeOfferEndsWithItsWatchdogItemOrOnceAPackHoldsNoWeaponToBuy()
		{
			try
			{
				TestGame.Boot();
				TimeSpan timeLeft;
				var rules = Env.play.rules;
				rules.AddExperience(100, Env.serverTime.UtcNow);
				Assert.True(Env.offers.HasActualLimitedTimeOffer(out timeLeft));

				rules.GetWatchdogItem("lto_starter").ExpirationTime = Env.serverTime.UtcNow.AddSeconds(-1);
				EngineHost.RunFrame();
				Assert.Null(rules.GetWatchdogItem("lto_starter"));
				Assert.False(Env.offers.HasActualLimitedTimeOffer(out timeLeft));
				Assert.Equal(TimeSpan.Zero, timeLeft);

				// Started again (its mission won), it ends once the player has the weapon of its second pack.
				rules.AddWatchdogItem("lto_starter", Env.serverTime.UtcNow.AddHours(24));
				Assert.True(Env.offers.HasActualLimitedTimeOffer(out timeLeft));
				rules.gameState.Inventory.AddWeapon("w_heavy_01");
				Assert.False(Env.offers.HasActualLimitedTimeOffer(out timeLeft));
			}
			finally
			{
				TestGame.Quit();
			}
		}

		[Fact]
		public void AOneTimeOfferLeftOpenIsForcedAfterARestartAndOneClosedIsForbidden()
		{
			const string offer = "oto_trial_heavy";
			try
			{
				TestPrefabs.BootWithoutTutorial(null);
				string data = EngineHost.PersistentDataPath;
				Assert.False(Env.offers.IsOneTimeOfferForced(offer));
				Assert.False(Env.offers.IsOneTimeOfferForbidden(offer));

				Env.offers.OnOneTimeOfferPopupOpened(offer);
				TestGame.Quit();
				TestPrefabs.BootWithoutTutorial(data);
				Assert.True(Env.offers.IsOneTimeOfferForced(offer));
				Assert.False(Env.offers.IsOneTimeOfferForbidden(offer));

				Env.offers.OnOneTimeOfferPopupClosed(offer);
				Assert.False(Env.offers.IsOneTimeOfferForced(offer));
				Assert.True(Env.offers.IsOneTimeOfferForbidden(offer));

				// Opened again (a forced one shows once more), it is forced, not forbidden, until closed.
				Env.offers.OnOneTimeOfferPopupOpened(offer);
				Assert.True(Env.offers.IsOneTimeOfferForced(offer));
				Assert.False(Env.offers.IsOneTimeOfferForbidden(offer));
			}
			finally
			{
				TestGame.Quit();
			}
		}

		#endregion
	}
}
