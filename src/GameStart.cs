/*
 * Sets up a solitaire table in Unity. Awake reads the shared singletons. Start hooks the view's
 * event delegate and the hint, undo and magic stick buttons, then deals a new game. Each button
 * handler acts only while isIdle holds. OnGameViewEvent runs the auto-hint timer: it cancels the
 * countdown when a move begins and restarts it when a move ends, unless the game is finished or
 * can auto-collect. StartWithGame clears any earlier board before loading, so NewGame and
 * NewDailyChallenge also work during a game.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Brings up the game: the singletons, the board's events, the buttons, then a new deal.
/// </summary>
public class GameStart : MonoBehaviour
{

    public GameView gameView;
    public BottomMenuBarController bottomMenuBar;
    /// <summary>
    /// Passed unchanged into every game this component creates, by NewGame and NewDailyChallenge
    /// alike.
    /// </summary>
    public int drawCount = 1;
    /// <summary>
    /// Copied into the view's ExtraData on every start, next to a traverse count reset to 0.
    /// </summary>
    public int deckTraverseLimit = -1;

    private Game mGame;

    public Game game
    {

        get { return mGame; }
    }

    private void Awake()
    {

        // On the main thread, MainThreadHandler first: the others queue work on it from workers.
        MainThreadHandler mainThreadHandler = MainThreadHandler.Instance;
        RemoteConfigHelper remoteConfigHelper = RemoteConfigHelper.Instance;
        ThemeStore themeStore = ThemeStore.Instance;
    }

    private void Start()
    {

        gameView.handleEventDelegate += OnGameViewEvent;

        bottomMenuBar.buttonHint.onClick.AddListener(() =>
        {
            // A tap while a hint animation is still running is ignored.
            if (isIdle && !gameView.isRunningHintAnimate)
            {
                gameView.GiveHint();
            }
        });
        bottomMenuBar.buttonUndo.onClick.AddListener(() =>
        {
            if (isIdle)
            {
                gameView.UndoOperation();
            }
        });
        // The right and left sticks share one idle-guarded handler.
        gameView.magicStickRight.GetComponent<Button>().onClick.AddListener(OnClickMagicStick);
        gameView.magicStickLeft.GetComponent<Button>().onClick.AddListener(OnClickMagicStick);

        NewGame();
    }

    /// <summary>
    /// Buttons act only between moves of a running game.
    /// </summary>
    private bool isIdle
    {

        get { return gameView.currentState == GameView.State.Running && !gameView.isRunningAnimate; }
    }

    private void OnClickMagicStick()
    {

        if (isIdle)
        {

            gameView.UseMagicStick();
        }
    }

    private void OnGameViewEvent(GameView.EventType eventType, object data)
    {

        switch (eventType)
        {

            // A finished deal, drag or undo leaves the board at rest, so the auto-hint countdown
            // starts again.
            case GameView.EventType.DealCardEnd:
            case GameView.EventType.DragCardEnded:
            case GameView.EventType.UndoConcatCard:
            case GameView.EventType.UndoDrawCard:
                RestartAutoHint();
                break;

            // Any move about to start stops a pending auto hint, so it cannot fire in the middle
            // of the move.
            case GameView.EventType.DragCardWillBegin:
            case GameView.EventType.ConcatCardBegin:
            case GameView.EventType.ConcatCardAndRevealBegin:
            case GameView.EventType.ConcatCardUsingMagicStickBegin:
            case GameView.EventType.DrawCardBegin:
                gameView.CancelAutoHint();
                break;

            case GameView.EventType.ConcatCardEnd:
            case GameView.EventType.ConcatCardAndRevealEnd:
            case GameView.EventType.ConcatCardUsingMagicStickEnd:
            case GameView.EventType.DrawCardEnd:
                // The order matters. A finished game celebrates instead of collecting or hinting.
                // Auto-collect also needs the Running state. Only in the remaining case is the
                // hint timer restarted.
                if (gameView.isFinished)
                {

                    gameView.ShowCelebrateAnim();
                }
                else if (gameView.isAutoCollectable && gameView.currentState == GameView.State.Running)
                {

                    gameView.AutoCollect();
                }
                else
                {

                    RestartAutoHint();
                }
                break;
        }
    }

    private void RestartAutoHint()
    {

        // Outside the Running state no countdown is started.
        if (gameView.currentState == GameView.State.Running)
        {

            gameView.CountDownAutoHint();
        }
    }

    public void NewGame()
    {

        // Unity's integer Range excludes its maximum, so the seed lies in 0 to int.MaxValue - 1.
        StartWithGame(new Game(Game.Mode.Normal, UnityEngine.Random.Range(0, int.MaxValue), drawCount));
    }

    public void NewDailyChallenge(DateTime date)
    {

        StartWithGame(Game.CreateDailyChallenge(date, drawCount));
    }

    public void StartWithGame(Game game)
    {

        // Only a board that is not Empty is cleared before the new game is loaded.
        if (gameView.currentState != GameView.State.Empty)
        {

            gameView.Clear();
        }

        mGame = game;
        gameView.LoadGameData(game);
        // Every start resets deckTraverseCount to 0. The limit comes from the inspector field.
        gameView.LoadGameExtraData(new GameView.ExtraData { deckTraverseCount = 0, deckTraverseLimit = deckTraverseLimit });
        gameView.StartGame();
    }
}
