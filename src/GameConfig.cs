/*
 * Holds the game and platform identifiers and the endpoint addresses for game info, login, save,
 * rank and sponsor requests as compile-time constants.
 */
using HeadMaster.Base;
using UnityEngine;

public class GameConfig : MonoBehaviour {

    public const int GameID = 10001;
    public const int PlatID = 1;

    public const string InfoUrl = "http://data.example:8080/app/game.txt";
    public const string LoginUrl = "http://login.example:8080/login.php";
    public const string SaveUrl = "http://data.example:8080/app/game.php";
    public const string RankUrl = "http://data.example:8080/app/rank.php";
    public const string SponsorUrl = "http://data.example:8080/app/sponsor.php";

}
