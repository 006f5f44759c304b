// Stand-in for the game server, not the real one: a small ASP.NET Core + SignalR server that serves the
// bingo join and hub and the Target join and hub on this machine, keeping all state in memory. It reads
// the program's own GameConfig.json (linked), so its port, paths, API key and encryption key match the
// client's. Run it with `dotnet run --project stubs/GameServer`.
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RenviRa;
using RenviRa.GaldaLin;
using RenviRa.GaldaLin.Helpers;
using RenviRa.Models;
using RenviRa.TargetGame;

var bingoHubUri = new Uri(GameConfig.BingoUrl);
var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls($"http://127.0.0.1:{bingoHubUri.Port}");
// Payload names stay as written (PascalCase models, field names of the result models).
builder.Services.AddSignalR().AddJsonProtocol(o => o.PayloadSerializerOptions.PropertyNamingPolicy = null);
builder.Services.AddSingleton<Store>();
builder.Services.AddHostedService<BingoRounds>();
var app = builder.Build();

app.MapPost(new Uri(GameConfig.BingoJoinUrl).AbsolutePath, async (HttpRequest http, Store store) =>
{
    if (http.Headers["X-Api-Key"] != GameConfig.ApiKey)
        return Store.Json(new { error = "Invalid API key." }, 401);
    // The bingo join request has the same fields as the Target one.
    TargetJoinRequest join;
    try { join = JsonConvert.DeserializeObject<TargetJoinRequest>(await new StreamReader(http.Body).ReadToEndAsync()); }
    catch (JsonException) { join = null; }
    if (join == null)
        return Store.Json(new { error = "Unreadable join request." }, 400);
    if (string.IsNullOrEmpty(join.PlayerId) || string.IsNullOrEmpty(join.AccessToken))
        return Store.Json(new { Message = "Missing player id or token.", Code = 1, Status = "Rejected" });
    lock (store.Lock)
    {
        var player = store.Get(join.PlayerId);
        store.BingoJoins[join.PlayerId] = (join.AccessToken, join.SessionId);
        return Store.Json(new
        {
            Message = "Joined.", player.Balance, Code = 0, player.MemberId, ChildMemberId = 0,
            AccountId = join.PlayerId, Status = "Active"
        });
    }
});

// Target join: body and reply are EncryptionHelper text.
app.MapPost(Store.TargetJoinPath, async (HttpRequest http, Store store) =>
{
    if (http.Headers["X-Api-Key"] != GameConfig.ApiKey)
        return Store.Json(new { error = "Invalid API key." }, 401);
    TargetJoinRequest join;
    try { join = JsonConvert.DeserializeObject<TargetJoinRequest>(EncryptionHelper.Instance.Decrypt(await new StreamReader(http.Body).ReadToEndAsync())); }
    catch (Exception) { join = null; }
    if (join == null)
        return Store.Json(new { error = "Unreadable join request." }, 400);
    var reply = new TargetJoinResponse { Success = false, Message = "Missing player id or token." };
    if (!string.IsNullOrEmpty(join.PlayerId) && !string.IsNullOrEmpty(join.AccessToken))
        lock (store.Lock)
        {
            store.TargetJoins[join.PlayerId] = (join.AccessToken, join.SessionId);
            reply = new TargetJoinResponse { Success = true, Message = "Joined.", Balance = store.Get(join.PlayerId).Balance };
        }
    return Results.Text(EncryptionHelper.Instance.Encrypt(JsonConvert.SerializeObject(reply)), "text/plain");
});

app.MapHub<BingoHub>(bingoHubUri.AbsolutePath);
app.MapHub<TargetHub>(Store.TargetHubPath);
app.Run();

/// <summary>One wallet per player id, shared by both games.</summary>
class Player
{
    public int MemberId;
    public decimal Balance = Store.StartBalance;
    public int Placed, Won;
    public int TargetRound = 1, TargetBets;
    public List<TargetBetEntry> TargetEntries = new List<TargetBetEntry>();
}

class BingoRound
{
    public int Number, TimeLeft, TargetIndex;
    public string Id;
    public readonly Dictionary<string, int[]> Stakes = new Dictionary<string, int[]>();
}

/// <summary>All state, guarded by Lock.</summary>
class Store
{
    // The Target paths are this stand-in's own: the client's settings name no Target URL.
    public const string TargetJoinPath = "/api/target/join", TargetHubPath = "/targetHub";
    public const decimal StartBalance = 1_000_000;
    public const int MinBet = 1000, MaxBet = 10;
    public static readonly List<int> Chips = new List<int> { 1000, 5000, 10000 };
    public readonly object Lock = new object();
    public readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();
    // Player id -> (token, session) of its last join.
    public readonly Dictionary<string, (string Token, long SessionId)> BingoJoins = new(), TargetJoins = new();
    // Bingo connection id -> player id.
    public readonly Dictionary<string, string> BingoConnections = new Dictionary<string, string>();
    public BingoRound Round;

    public Player Get(string playerId)
    {
        if (!Players.TryGetValue(playerId, out var player))
            Players[playerId] = player = new Player { MemberId = Players.Count + 1 };
        return player;
    }

    public static IResult Json(object value, int status = 200) =>
        Results.Text(JsonConvert.SerializeObject(value), "application/json", statusCode: status);

    /// <summary>True when the query's token and session are those of the player's last join.</summary>
    public static bool Knows(Dictionary<string, (string Token, long SessionId)> joins, string playerId, IQueryCollection query) =>
        playerId != null && joins.TryGetValue(playerId, out var join) && join.Token == query["token"]
        && long.TryParse(query["sessionId"], out long sessionId) && join.SessionId == sessionId;
}

class BingoHub(Store store) : Hub
{
    public override async Task OnConnectedAsync()
    {
        var query = Context.GetHttpContext().Request.Query;
        string playerId = query["playerId"];
        BingoState state = null;
        BingoRoundStarted open = null;
        lock (store.Lock)
        {
            if (Store.Knows(store.BingoJoins, playerId, query))
            {
                store.BingoConnections[Context.ConnectionId] = playerId;
                var player = store.Get(playerId);
                var round = store.Round;
                string status = round == null ? "Waiting" : round.TimeLeft > 0 ? "Betting" : "Drawing";
                state = new BingoState
                {
                    CurrentState = status, Status = status, Balance = player.Balance, RoundId = round?.Id,
                    CurrentBetRoundId = round != null && round.Stakes.ContainsKey(playerId) ? round.Id : null,
                    CurrentTarget = round?.TargetIndex.ToString(), AvailableChips = Store.Chips, MinBet = Store.MinBet,
                    ServerTimeUtc = DateTime.UtcNow, RoundEndsAt = round?.TimeLeft ?? 0,
                    TotalPlacedPoints = player.Placed, TotalWonPoints = player.Won
                };
                // A player who arrives while betting is open joins that round at once.
                if (round != null && round.TimeLeft > 0)
                    open = BingoRounds.Started(round);
            }
        }
        if (state == null)
        {
            await Clients.Caller.SendAsync("ReAuth", "Unknown token or session; join again.");
            return;
        }
        await Clients.Caller.SendAsync("BingoState", state);
        if (open != null)
            await Clients.Caller.SendAsync("BingoRoundStarted", open);
    }

    public override Task OnDisconnectedAsync(Exception exception)
    {
        lock (store.Lock)
            store.BingoConnections.Remove(Context.ConnectionId);
        return base.OnDisconnectedAsync(exception);
    }

    /// <summary>One stake per card, each 0 or MinBet..MinBet*MaxBet; one bet per player and round.</summary>
    public async Task PlaceBet(string roundId, int[] stakes)
    {
        string error = null;
        decimal balance = 0;
        lock (store.Lock)
        {
            var round = store.Round;
            if (!store.BingoConnections.TryGetValue(Context.ConnectionId, out var playerId))
                error = "Unknown player; join again.";
            else if (round == null || round.Id != roundId || round.TimeLeft <= 0)
                error = "Betting is closed for this round.";
            else if (round.Stakes.ContainsKey(playerId))
                error = "A bet is already placed for this round.";
            else if (stakes == null || stakes.Length != BingoBoardLayouts.Count)
                error = $"One stake per card ({BingoBoardLayouts.Count}) is required.";
            else if (stakes.Any(s => s != 0 && (s < Store.MinBet || s > Store.MinBet * Store.MaxBet)))
                error = $"Each stake is 0 or between {Store.MinBet} and {Store.MinBet * Store.MaxBet}.";
            else if (stakes.Sum() == 0)
                error = "No stake placed.";
            else if (stakes.Sum() > store.Get(playerId).Balance)
                error = "Insufficient balance.";
            else
            {
                var player = store.Get(playerId);
                player.Balance -= stakes.Sum();
                player.Placed += stakes.Sum();
                round.Stakes[playerId] = (int[])stakes.Clone();
                balance = player.Balance;
            }
        }
        if (error != null)
            await Clients.Caller.SendAsync("BetRejected", new BingoError { Message = error });
        else
            await Clients.Caller.SendAsync("BetConfirmed", new BetConfirmed { NewBalance = balance });
    }
}

/// <summary>
/// The bingo round loop: betting with a tick each second, then the draw and each player's result,
/// then time for the client's reveal before the next round.
/// </summary>
class BingoRounds(Store store, IHubContext<BingoHub> hub) : BackgroundService
{
    const int BetSeconds = 15, Spins = 6, PauseSeconds = 4;
    const double RevealSecondsPerSpin = 3.5;

    // Cells (row*5+col) of every row, column and both diagonals.
    static readonly int[][] Lines = Enumerable.Range(0, 5).Select(r => Enumerable.Range(0, 5).Select(c => r * 5 + c).ToArray())
        .Concat(Enumerable.Range(0, 5).Select(c => Enumerable.Range(0, 5).Select(r => r * 5 + c).ToArray()))
        .Append(Enumerable.Range(0, 5).Select(i => i * 6).ToArray())
        .Append(Enumerable.Range(0, 5).Select(i => i * 4 + 4).ToArray()).ToArray();

    public static BingoRoundStarted Started(BingoRound round) => new BingoRoundStarted
    {
        Status = "Betting", TimeLeft = round.TimeLeft, RoundId = round.Id, TargetIndex = round.TargetIndex,
        P2pLeftReels = 0, AvailableChips = Store.Chips, MinBet = Store.MinBet, MaxBet = Store.MaxBet
    };

    protected override async Task ExecuteAsync(CancellationToken stop)
    {
        for (int number = 1; !stop.IsCancellationRequested; number++)
        {
            var round = new BingoRound
            {
                Number = number, Id = "R" + number, TimeLeft = BetSeconds, TargetIndex = Random.Shared.Next(BingoBoardLayouts.Count)
            };
            lock (store.Lock)
                store.Round = round;
            await hub.Clients.All.SendAsync("BingoRoundStarted", Started(round), stop);
            for (int timeLeft = BetSeconds - 1; timeLeft >= 0; timeLeft--)
            {
                await Task.Delay(1000, stop);
                lock (store.Lock)
                    round.TimeLeft = timeLeft;
                await hub.Clients.All.SendAsync("BingoRoundTick", new BingoRoundTick
                {
                    Status = timeLeft > 0 ? "Betting" : "Drawing", RoundId = round.Id, TimeLeft = timeLeft, TargetIndex = round.TargetIndex
                }, stop);
            }

            var draws = Draw();
            var sends = new List<(string Connection, object Result)>();
            lock (store.Lock)
            {
                // Each player is paid once, however many connections it has.
                var results = round.Stakes.Keys.Concat(store.BingoConnections.Values).Distinct()
                    .ToDictionary(playerId => playerId, playerId => Result(round, draws, playerId));
                foreach (var connection in store.BingoConnections)
                    sends.Add((connection.Key, results[connection.Value]));
            }
            Console.WriteLine($"[Bingo] Round {round.Id}: {round.Stakes.Count} bet(s), draw {string.Join(",", draws)}");
            foreach (var (connection, result) in sends)
                await hub.Clients.Client(connection).SendAsync("BingoResult", result, stop);
            await Task.Delay(TimeSpan.FromSeconds(Spins * RevealSecondsPerSpin + PauseSeconds), stop);
        }
    }

    /// <summary>Five numbers a spin, the i-th from column i % 5; no number twice in a round.</summary>
    static List<int> Draw()
    {
        var draws = new List<int>();
        for (int i = 0; i < Spins * 5; i++)
        {
            int number;
            do number = 15 * (i % 5) + 1 + Random.Shared.Next(15);
            while (draws.Contains(number));
            draws.Add(number);
        }
        return draws;
    }

    /// <summary>
    /// The player's result (field names of BingoResult and ChartResult): each card's marks and
    /// complete lines, its win stake * lines, and the total paid into the wallet. Called under Lock.
    /// </summary>
    object Result(BingoRound round, List<int> draws, string playerId)
    {
        var player = store.Get(playerId);
        int[] stakes = round.Stakes.GetValueOrDefault(playerId) ?? new int[BingoBoardLayouts.Count];
        var layouts = BingoBoardLayouts.GetLayouts();
        var cards = Enumerable.Range(0, BingoBoardLayouts.Count).Select(card =>
        {
            var marks = Enumerable.Range(0, 5).Select(r => Enumerable.Range(0, 5).Select(c => draws.Contains(layouts[card, r * 5 + c])).ToList()).ToList();
            var lines = Lines.Where(line => line.All(cell => marks[cell / 5][cell % 5])).Select(line => line.ToList()).ToList();
            return (Card: card, Marks: marks, Lines: lines, Win: (decimal)stakes[card] * lines.Count);
        }).ToList();
        decimal total = cards.Sum(c => c.Win);
        player.Balance += total;
        player.Won += (int)total;
        var paidLines = cards.Where(c => stakes[c.Card] > 0).SelectMany(c => c.Lines).ToList();
        return new
        {
            randomDrawNums = draws,
            number = round.Number,
            charts = cards.Select(c => new { number = c.Card, isSelecteds = c.Marks, wins = new[] { Win(c.Win, player.Balance, c.Lines) } }).ToList(),
            wins = new[] { Win(total, player.Balance, paidLines) },
            subTotalAmount = total,
            isWiningNumber = total > 0,
            jackpotContribute = 0m,
            exception = (string)null
        };
    }

    static BingoWin Win(decimal amount, decimal balance, List<List<int>> lines) => new BingoWin
    {
        Status = amount > 0 ? "Win" : "Loss", WinAmount = amount, NewBalance = balance, Win_List = lines, Line_Count = lines.Count
    };
}

/// <summary>
/// Target hub: the player id comes encrypted in the query; a bet comes as EncryptionHelper text of
/// {playerId, roundId, entries}. Payloads use the private field names of TargetBetResult.cs.
/// </summary>
class TargetHub(Store store) : Hub
{
    // Entries carry no amount, so each entry stakes this much.
    const int EntryStake = 1000;

    public override async Task OnConnectedAsync()
    {
        var query = Context.GetHttpContext().Request.Query;
        string playerId;
        try { playerId = EncryptionHelper.Instance.Decrypt(query["playerId"]); }
        catch (Exception) { playerId = null; }
        bool known;
        lock (store.Lock)
            known = Store.Knows(store.TargetJoins, playerId, query);
        if (!known)
        {
            await Clients.Caller.SendAsync("HallMsg", "Unknown player, token or session; join again.");
            return;
        }
        Context.Items["playerId"] = playerId;
        await SendStateAsync(playerId, false);
    }

    /// <summary>
    /// Answers BetAccepted (message, liveBalance); a refused bet stops there with the reason as
    /// its message. An entry wins with chance 1 / theOdd and pays its stake * theOdd.
    /// </summary>
    public async Task SendBet(string encrypted)
    {
        if (Context.Items["playerId"] is not string playerId)
        {
            await Clients.Caller.SendAsync("HallMsg", "Unknown player; join again.");
            return;
        }
        JObject bet;
        List<TargetBetEntry> entries;
        try
        {
            bet = JObject.Parse(EncryptionHelper.Instance.Decrypt(encrypted));
            entries = bet["entries"]?.ToObject<List<TargetBetEntry>>() ?? new List<TargetBetEntry>();
        }
        catch (Exception)
        {
            await Clients.Caller.SendAsync("ClientMsg", "The bet could not be read.");
            return;
        }
        string error = null;
        decimal principal = entries.Count * EntryStake, payouts = 0, afterStake;
        int rounds = 0;
        lock (store.Lock)
        {
            var player = store.Get(playerId);
            if ((string)bet["playerId"] != playerId)
                error = "The bet names another player.";
            else if ((string)bet["roundId"] != player.TargetRound.ToString())
                error = "That round is over.";
            else if (entries.Count == 0 || entries.Any(e => e.GetODD <= 1))
                error = "Each bet needs entries with odds above 1.";
            else if (principal > player.Balance)
                error = "Insufficient balance.";
            afterStake = player.Balance;
            if (error == null)
            {
                afterStake = player.Balance -= principal;
                payouts = entries.Where(e => Random.Shared.NextDouble() * (double)e.GetODD < 1).Sum(e => EntryStake * e.GetODD);
                player.Balance += payouts;
                player.TargetEntries = entries;
                player.TargetRound++;
                rounds = ++player.TargetBets;
            }
        }
        await Clients.Caller.SendAsync("BetAccepted", new { message = error ?? "Bet accepted.", liveBalance = afterStake });
        if (error != null)
            return;
        await Clients.Caller.SendAsync("BetResult", new { totalRounds = rounds, numOfHandCards = principal, numOfQiptCards = payouts });
        await SendStateAsync(playerId, true);
    }

    /// <summary>GameState (the round a bet must name), then WalletSynced with the last bet.</summary>
    async Task SendStateAsync(string playerId, bool showResult)
    {
        TargetGameState state;
        object wallet;
        lock (store.Lock)
        {
            var player = store.Get(playerId);
            state = new TargetGameState { State = "Betting", RoundId = player.TargetRound.ToString() };
            wallet = new
            {
                gameId = player.TargetRound,
                betResultList = player.TargetEntries.Select(e => new { isCombo = e.GetIsCombo, theOdd = e.GetODD }).ToList(),
                IsShowCallResult = showResult,
                betSerialNo = player.TargetBets
            };
        }
        await Clients.Caller.SendAsync("GameState", state);
        await Clients.Caller.SendAsync("WalletSynced", wallet);
    }
}
