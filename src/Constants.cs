/// <summary>
/// Every constant of the game: tile codes, directions, modes, colours, block states, scores, frame
/// rates, ad and Play Games ids, language codes and the text keys.
/// </summary>
public class Constants
{
    // Tile codes of a level's grid; all below Player's INIT_MOVE.
    public const int EMPTY = 0;
    public const int BLOCK = 1;
    public const int SLOT = 2;
    public const int WALL = 3;
    public const int HIGHLIGHT = 4;
    public const int MUD = 5;
    public const int HOLE = 6;

    /// <summary>
    /// Directions are numbered clockwise from up, so adding 2 mod 4 gives the opposite: UP 0
    /// becomes DOWN 2.
    /// </summary>
    public const int DIRECTION_UP = 0;
    public const int DIRECTION_RIGHT = 1;
    public const int DIRECTION_DOWN = 2;
    public const int DIRECTION_LEFT = 3;

    /// <summary>
    /// In RGB mode, a block's counter stands for its colour rather than its kicks left.
    /// </summary>
    public const int GAME_MODE_SLOT = 0;
    public const int GAME_MODE_TAG = 1;
    public const int GAME_MODE_RGB = 2;

    /// <summary>
    /// The order matches the "rgb" letters that Host prints for counter mod 3.
    /// </summary>
    public const int RED = 0;
    public const int GREEN = 1;
    public const int BLUE = 2;

    /// <summary>
    /// The state is passed to Block's sprite setters. A plain block uses index 52 + state. A
    /// counter block uses 14 + state*6 + min(counter, 5): counter 3 in the glow state gives 14 + 6
    /// + 3 = 23. An RGB block uses 43 + state*3 + counter % 3.
    /// </summary>
    public const int BLOCK_NORMAL_STATE = 0;
    public const int BLOCK_GLOW_STATE = 1;
    public const int BLOCK_OFF_STATE = 2;

    /// <summary>
    /// Score amounts for a normal move, a block and a tip move.
    /// </summary>
    public const int NORMAL_MOVE_SCORE = 5;
    public const int BLOCK_SCORE = 10;
    public const int TIP_MOVE_SCORE = 20;

    /// <summary>
    /// 600 s, which is ten minutes.
    /// </summary>
    public const int HEART_RECHARGE_SECONDS = 600;

    /// <summary>
    /// AbyssSelectManager sets FPS_ANIMATION as the target frame rate when it wakes.
    /// </summary>
    public const int FPS_IDLE = 30;
    public const int FPS_ANIMATION = 60;

    // Array cell (0,0) is drawn at tilemap cell (-5,3); all levels are 7 by 7.
    public const float MIN_POS_X = -4.5f;
    public const float MIN_POS_Y = 3.5f;
    /// <summary>
    /// Column c sits at x = -4.5 + c and row r at y = 3.5 - r, so column 6 is MAX_POS_X 1.5.
    /// MAX_POS_Y, -3.5, is one step below row 6's -2.5, which Host and Scenes offset with +1 when
    /// finding the centre.
    /// </summary>
    public const float MAX_POS_X = 1.5f;
    public const float MAX_POS_Y = -3.5f;
    // The board's band of world y where a touch may start.
    public const float TOUCH_MIN = -3f;
    /// <summary>
    /// Touch band in world y, from -3 to 4.
    /// </summary>
    public const float TOUCH_MAX = 4f;

    /// <summary>
    /// Ad unit ids, one per placement; the stage banner and level selection ids are equal.
    /// </summary>
    public const string INSTERSTITIAL_ID = "ca-app-pub-3940256099942544/1033173712";
    public const string STAGE_BANNER_ID = "ca-app-pub-3940256099942544/6300978111";
    public const string LEVEL_SELECTION_ID = "ca-app-pub-3940256099942544/6300978111";
    public const string NO_HEART_REWARD_VIDEO_ID = "ca-app-pub-3940256099942544/5224354917";

    /// <summary>
    /// Achievement and leaderboard ids, one per abyss plus star totals.
    /// </summary>
    public const string ACHIEVEMENT_TRUDY = "achievement_trudy_abyss";
    public const string ACHIEVEMENT_MIEP = "achievement_miep_abyss";
    public const string ACHIEVEMENT_ADROS = "achievement_adros_abyss";
    public const string ACHIEVEMENT_STARS_12 = "achievement_12_stars";
    public const string ACHIEVEMENT_STARS_36 = "achievement_36_stars";
    public const string LEADERBOARD_TRUDY = "leaderboard_trudy_stars";
    public const string LEADERBOARD_MIEP = "leaderboard_miep_stars";
    public const string LEADERBOARD_ADROS = "leaderboard_adros_stars";
    public const string LEADERBOARD_ALL_STARS = "leaderboard_all_stars";

    /// <summary>
    /// Language codes for the English and Portuguese buttons.
    /// </summary>
    public const string EN_LANGUAGE = "en";
    public const string PT_LANGUAGE = "pt";

    /// <summary>
    /// Text keys, each equal to its own name.
    /// </summary>
    public const string ad_loading = "ad_loading";
    public const string ad_loading_error = "ad_loading_error";
    public const string levelselection_abyss_completion = "levelselection_abyss_completion";
    public const string levelselection_abyss_name = "levelselection_abyss_name";
    public const string levelselection_choose_depth = "levelselection_choose_depth";
    public const string no = "no";
    public const string no_connection = "no_connection";
    public const string no_heart_dialog_text = "no_heart_dialog_text";
    public const string remove_ads = "remove_ads";
    public const string stage_depth = "stage_depth";
    public const string stage_end_title = "stage_end_title";
    public const string stage_help_rgb = "stage_help_rgb";
    public const string stage_help_slot = "stage_help_slot";
    public const string stage_help_tag = "stage_help_tag";
    public const string stage_kicks = "stage_kicks";
    public const string stage_menu_music = "stage_menu_music";
    public const string stage_menu_quit = "stage_menu_quit";
    public const string stage_menu_restart = "stage_menu_restart";
    public const string stage_menu_resume = "stage_menu_resume";
    public const string stage_menu_sfx = "stage_menu_sfx";
    public const string stage_menu_title = "stage_menu_title";
    public const string stage_moves = "stage_moves";
    public const string stage_next_depth = "stage_next_depth";
    public const string stage_score = "stage_score";
    public const string stage_tip_move = "stage_tip_move";
    public const string startscreen_achievements = "startscreen_achievements";
    public const string startscreen_achievements_error = "startscreen_achievements_error";
    public const string startscreen_language = "startscreen_language";
    public const string startscreen_loading = "startscreen_loading";
    public const string startscreen_music_credits = "startscreen_music_credits";
    public const string startscreen_music_credits_list = "startscreen_music_credits_list";
    public const string startscreen_start = "startscreen_start";
    public const string touch_to_close = "touch_to_close";
    public const string using_tip = "using_tip";
    public const string yes = "yes";
}
