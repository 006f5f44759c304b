/*
 * Hosts a bingo game window that a menu screen opens after filling in MenuForm. When the window
 * loads, it copies the player id, session id and token from that menu, then builds the canvas
 * scene, but only if every image, atlas, font and sound loads. It then starts the join and SignalR
 * connection without awaiting them. Key presses go to the game scene. Closing the window resets
 * the bingo state machine, stops audio and disconnects the hub, and an ended session closes the
 * window after three seconds.
 */
using RenviRa.GaldaLin.ViewModels;
using RenviRa.GaldaLin.Controls;
using RenviRa.GaldaLin.Resources;
using RenviRa.GaldaLin.Helpers;
using RenviRa.GaldaLin.Models; 
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;
using System.Threading.Tasks;

namespace RenviRa.GaldaLin
{
    public partial class GaldaLin : Window
    {
        // =========================================================
        // EVLAVO FIELDS & CONFIGURATION
        // =========================================================
        public MenuScreen MenuForm;
        /// <summary>
        /// These three stay unset until the Loaded handler copies them from MenuForm.
        /// </summary>
        private string PlayerId;
        private int SessionId;
        private string AuthToken;
        
        // Asset path: C:/Evlavo/GaldaLin
        private const string AssetRoot = "C:/Evlavo/GaldaLin";

        // URLs from GameConfig
        private static readonly string BingoJoinUrl = GameConfig.BingoJoinUrl;
        private static readonly string HubUrl = GameConfig.BingoUrl;
        private const string VersionNumber = "A1.0.0.67";
        private const string ClientType = "Windows";
        private static readonly string ApiKey = GameConfig.ApiKey;

        /// <summary>
        /// Built once in the constructor with the API key, version and client type, then reused for
        /// the join call.
        /// </summary>
        private readonly BingoAuthService _authService;
        private readonly BingoViewModel _viewModel;
        private BingoGameScene _gameScene;

        public GaldaLin()
        {
            InitializeComponent();
            _authService = new BingoAuthService(ApiKey, VersionNumber, ClientType);
            _viewModel = new BingoViewModel();
            this.Loaded += GaldaLin_Loaded;

            // Each raise creates its own timer, and the reason is ignored. The timer stops itself
            // in its first Tick, so each raise closes the window once, 3000 ms later.
            _viewModel.SessionEnded += (reason) =>
            {
                var exitTimer = new DispatcherTimer();
                exitTimer.Interval = TimeSpan.FromMilliseconds(3000);
                exitTimer.Tick += (s, args) =>
                {
                    exitTimer.Stop();
                    ExitGame();
                };
                exitTimer.Start();
            };

            this.KeyDown += GaldaLin_KeyDown;
        }

        // =========================================================
        // WINDOW EVENTS
        // =========================================================

        private void GaldaLin_Loaded(object sender, RoutedEventArgs e)
        {
            // MenuForm must be assigned before the window loads, because it is read here. UserId
            // is turned into a string for the join call.
            PlayerId = MenuForm.UserId.ToString();
            SessionId = MenuForm.SessionId;
            AuthToken = MenuForm.AuthToken;

            // The scene is built synchronously before the connection starts.
            StartGame();
            // The task is discarded, so Loaded returns at once and nothing here observes a failure
            // in the connection step.
            _ = InitializeAsync();
        }

        // =========================================================
        // CONNECTION LOGIC
        // =========================================================
        private async Task InitializeAsync()
        {
            // This runs before the player id check, so it is called even when an empty id ends the
            // method without joining or connecting.
            _viewModel.BeginConnecting();

            string playerId = PlayerId;
            if (string.IsNullOrEmpty(playerId)) return;
            int sessionId = SessionId;
            string authToken = AuthToken;

            // 1. Join Game
            // A refused or failed join is logged and handed on as no reply, which the view model
            // shows as ConnectFailed.
            BingoAuthService.BingoLoginResponse joinResult = null;
            try
            {
                // Sends the menu's token and session id to the join URL. The reply, or null, is
                // passed to ConnectAsync.
                joinResult = await _authService.ValidateSessionAsync(BingoJoinUrl, playerId, authToken, sessionId);
            }
            catch (Exception ex)
            {
                // Only the message is logged, and joinResult stays null.
                Console.WriteLine("[GaldaLin] Join failed: " + ex.Message);
            }

            // 2. Session credentials
            var authRes = new BingoAuthService.LoginResponse
            {
                Token = authToken,
                SessionId = sessionId,
                Success = true
            };

            // 3. Connect SignalR
            await _viewModel.ConnectAsync(HubUrl, authRes, joinResult, ClientType);
        }

        private void StartGame()
        {
            // On any load failure nothing is added to the canvas, and LoadAssets has already
            // queued the window to close.
            if (!LoadAssets()) return;

            // Background
            var bg = new BingoBackgroundControl("Background");
            Canvas.SetLeft(bg, 0);
            Canvas.SetTop(bg, 0);
            // A z-index of -1 keeps the background beneath the game scene, which sits at 1.
            Panel.SetZIndex(bg, -1);
            BingoCanvas.Children.Add(bg);

            // Add Game Scene
            _gameScene = new BingoGameScene(_viewModel);
            // The scene's OK action closes the window.
            _gameScene.OnOk += () => ExitGame();
            Canvas.SetLeft(_gameScene, 0);
            Canvas.SetTop(_gameScene, 0);
            Panel.SetZIndex(_gameScene, 1);
            BingoCanvas.Children.Add(_gameScene);
        }

        private bool LoadAssets()
        {
            // The non-short-circuit &= runs every loader even after one fails, so each failure is
            // logged. For example, if Cards throws, ok becomes false, but Buttons and all later
            // loaders still run.
            bool ok = true;

            ok &= TryLoadAsset("Background", () => AssetManager.LoadImage("Background", AssetRoot + "/Images/background.png"));
            ok &= TryLoadAsset("Balls", () => AssetManager.LoadAtlas("Balls", AssetRoot + "/Atlases/balls.png", AssetRoot + "/Atlases/balls.json"));
            ok &= TryLoadAsset("Cards", () => AssetManager.LoadAtlas("Cards", AssetRoot + "/Atlases/cards.png", AssetRoot + "/Atlases/cards.json"));
            ok &= TryLoadAsset("Buttons", () => AssetManager.LoadAtlas("Buttons", AssetRoot + "/Atlases/buttons.png", AssetRoot + "/Atlases/buttons.json"));
            // Every atlas key a control asks for; the tile states share one sheet.
            ok &= TryLoadAsset("m_char/normal", () => AssetManager.LoadAtlas("m_char/normal", AssetRoot + "/Atlases/m_char.png", AssetRoot + "/Atlases/m_char.json"));
            // The normal, marked and win keys each load the same m_char sheet under their own key.
            ok &= TryLoadAsset("m_char/marked", () => AssetManager.LoadAtlas("m_char/marked", AssetRoot + "/Atlases/m_char.png", AssetRoot + "/Atlases/m_char.json"));
            ok &= TryLoadAsset("m_char/win", () => AssetManager.LoadAtlas("m_char/win", AssetRoot + "/Atlases/m_char.png", AssetRoot + "/Atlases/m_char.json"));
            ok &= TryLoadAsset("BingoReelsContainerControl", () => AssetManager.LoadAtlas("BingoReelsContainerControl", AssetRoot + "/Atlases/reels.png", AssetRoot + "/Atlases/reels.json"));
            ok &= TryLoadAsset("galdalin/chip", () => AssetManager.LoadAtlas("galdalin/chip", AssetRoot + "/Atlases/chips.png", AssetRoot + "/Atlases/chips.json"));
            ok &= TryLoadAsset("galdalin/chip/glow", () => AssetManager.LoadAtlas("galdalin/chip/glow", AssetRoot + "/Atlases/chip_glow.png", AssetRoot + "/Atlases/chip_glow.json"));
            ok &= TryLoadAsset("ingame_button_bg", () => AssetManager.LoadAtlas("ingame_button_bg", AssetRoot + "/Atlases/button_bg.png", AssetRoot + "/Atlases/button_bg.json"));
            ok &= TryLoadAsset("ingame_last_result_board", () => AssetManager.LoadAtlas("ingame_last_result_board", AssetRoot + "/Atlases/last_result_board.png", AssetRoot + "/Atlases/last_result_board.json"));
            // The atlas key is SCENE_DIR plus the file name, while failures are logged as
            // bingo_sprites.
            ok &= TryLoadAsset("bingo_sprites", () => AssetManager.LoadAtlas(Managers.GameModel.SCENE_DIR + "bingo_sprites.png", AssetRoot + "/Atlases/bingo_sprites.png", AssetRoot + "/Atlases/bingo_sprites.json"));
            // The atlas keys here and on the next line come from AssetManager properties rather
            // than literals.
            ok &= TryLoadAsset("BingoHeader", () => AssetManager.LoadAtlas(AssetManager.DefaultSkin.BingoHeader, AssetRoot + "/Atlases/bingo_header.png", AssetRoot + "/Atlases/bingo_header.json"));
            ok &= TryLoadAsset("BingoGrid", () => AssetManager.LoadAtlas(AssetManager.SlotsImages.BingoGrid, AssetRoot + "/Atlases/bingo_grid.png", AssetRoot + "/Atlases/bingo_grid.json"));
            ok &= TryLoadAsset("MainFont", () => AssetManager.LoadFont("MainFont", AssetRoot + "/Fonts/main.ttf"));
            ok &= TryLoadAsset("NumberFont", () => AssetManager.LoadFont("NumberFont", AssetRoot + "/Fonts/numbers.ttf"));
            // Sound setup counts as an asset, so a failure here also stops the game.
            ok &= TryLoadAsset("Sounds", () => SoundManager.Initialize(AssetRoot + "/Sounds"));

            if (!ok)
            {
                // The close is queued on the dispatcher instead of being called directly, so it
                // runs after the Loaded handler that called StartGame has returned.
                Dispatcher.BeginInvoke(new Action(ExitGame));
                return false;
            }

            return true;
        }

        // =========================================================
        // GAME LOGIC
        // =========================================================

        private void GaldaLin_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape is checked before the repeat filter, so a held key still closes the window.
            if (e.Key == Key.Escape)
            {
                ExitGame();
                return;
            }

            // Auto-repeat presses are dropped for Space and Enter.
            if (e.IsRepeat) return;

            if (e.Key == Key.Space)
            {
                _gameScene.ClearResultOnSpaceBar();
                // Only Space is marked handled, so Enter keeps routing after the shortcut runs.
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Enter)
            {
                _gameScene.TriggerEnterShortcut();
            }
        }

        private void ExitGame()
        {
            // Close raises OnClosing, where all shutdown work happens.
            this.Close();
        }

        /// <summary>
        /// Because this is async void, it returns to WPF at the await, and the window closes
        /// without waiting for the disconnect to finish.
        /// </summary>
        protected override async void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // The state machine is reset first, then sounds stop and the sound manager shuts down,
            // and the hub is disconnected last.
            BingoFSM.Instance.Reset();
            BingoSoundService.StopAll();
            SoundManager.Shutdown();

            await _viewModel.SignalRService.DisconnectAsync();
        }

        /// <summary>
        /// Runs an asset loader and reports whether it succeeded.
        /// </summary>
        public bool TryLoadAsset(string identifier, Action load)
        {
            // The loader runs synchronously. An exception of any type is caught, logged with its
            // identifier and reported as false, so one bad asset never escapes LoadAssets.
            try
            {
                load();
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("[GaldaLin] Failed to load " + identifier + ": " + ex.Message);
                return false;
            }
        }

    }
}
