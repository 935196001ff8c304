/// <summary>
/// Looks up user-interface text by message key for the active locale. The nested enum Type names
/// each message, and its integer value is that message's position in five parallel string arrays,
/// one per language. get asks csLocale for the locale on every call, picks the matching array
/// (English for any locale it does not list), and returns the entry at the key's index. Some
/// entries are composite format patterns with numbered placeholders, and some pack several segments
/// joined by '/', so a caller may still need to format or split the result.
/// </summary>
public class csText {
	/// <summary>
	/// Member values double as array indices. NONE is pinned to -1, so QUIT is 0, OK is 1, CANCEL
	/// is 2, and each later member is one more than the one before it. For example, RECORD_FORMAT
	/// is 7 and CITY_ACHIEVE is 52. Inserting, removing or reordering a member shifts every later
	/// index. Each of the five arrays then needs a matching entry at the same position, or keys
	/// will read another message's text.
	/// </summary>
	public enum Type {
		/// <summary>
		/// NONE must never reach get. Its index of -1 lies outside every array, so the lookup would
		/// throw IndexOutOfRangeException.
		/// </summary>
		NONE = -1,
		QUIT, OK, CANCEL,
		GUEST, VICTORY, TIMES,
		RECORD, RECORD_FORMAT,
		GUP, DAN, UNCERTAIN, NOVICE,
		RANK, GAME_START, GAME_CONFIG,
		GAME_CREDIT, DLG_CONFIRM,
		DLG_EXIT, DLG_RESTART, DLG_RESUME,
		UNPLUGGED_2PLAY, RATING, DLG_REPOSITION_MSMS, DLG_REPOSITION_MSSM,
		DLG_REPOSITION_SMSM, DLG_REPOSITION_SMMS, DLG_WAIT_REPOSITION, DLG_GIVE_UP_CONFIRM,
		DLG_GIVE_UP, DLG_MATCH, DLG_MATCHFAIL, DLG_INAPPS,
		DLG_INAPPS_10, DLG_INAPPS_30, DLG_INAPPS_50, DLG_INAPPS_100,
		OPT_MAINMENU,
		OPT_AUDIO, OPT_OFF, OPT_ON, OPT_MUSIC, OPT_EFFECT, OPT_VOICE, OPT_GAMEPLAY, OPT_DEFAULT_VIEW,
		OPT_TOP, OPT_SIDE, OPT_MOVE, OPT_ONE, OPT_DOUBLE, OPT_USERNAME, OPT_CREDIT_RATING,
		CITY_ACHEIVE, CITY_SEOUL, CITY_TOKYO, CITY_ATHENS,
		CITY_ROMA, CITY_ISTANBUL, CITY_RIO, CITY_SYDNEY,
		CITY_BEIJING, CITY_Ayutthaya, CITY_NEWYORK, CITY_CAIRO,
		CITY_VEGAS, CITY_EASTER, CITY_LONDON, CITY_BARCELONA,
		CITY_Phnom_Penh, CITY_Taj_Mahal, CITY_PARIS,
		CITY_MOSCOW, CITY_LA,
		VICTORY_CEREMONY, VICTORY_INFO,
		DLG_NETWORKFAIL, QUIT_GAME, RECONNECT, DLG_WAIT_ENTER,
		DLG_CHOWIN, DLG_HANWIN, DLG_CHOWIN_BYSCORE, DLG_HANWIN_BYSCORE, 
		DLG_DRAW, DLG_EXIT_GAME,
		INFO_GIVEUP, INFO_DISCONNECT, INFO_CHECKMATE, INFO_TIMEOUT,
		INFO_STALEMATE_REPEAT, INFO_STALEMATE_IDLE, INFO_STALEMATE_NOMOVE,
		DLG_LC, DLG_LC1, DLG_LC2,
		DLG_RECOVERY_FAIL,
		DLG_OPPONENT_DISCONNECT,
		DLG_NOGAME,
		DLG_BAN_OPPONENT,
		GET_FREE_STARS,
		SERVER_DOWN,
		CONGRATULATION_ACHIEVEMENT,
		THANKYOU_WATCH_AD,
		DLG_CHESS_PROMOTION,
		DLG_CHESS_QUEEN,
		DLG_CHESS_ROOK,
		DLG_CHESS_BISHOP,
		DLG_CHESS_KNIGHT,
		LADDER_RANKING,
		/// <summary>
		/// In the English table this entry is "Rank\n(Last Rank)/RP/Victory/Win-Lose/Name/Nation".
		/// That gives six '/'-separated segments, with a line break inside the first one. The other
		/// languages keep the same segment order, so a split index means the same column in every
		/// locale.
		/// </summary>
		LADDER_TAG, // index like, PAST, POINT, VICTORY, RECORD, NAME, NATION
		LADDER_SEASONINFO,
		OPT_RATING_DATA,
		/// <summary>
		/// Each of these keys maps to one entry that holds several '/'-separated labels. For
		/// example, the English RL_BUTTONS is "Prev./Next/Review", which has three segments.
		/// </summary>
		RL_TITLE, RL_TABS, RL_SIDE, RL_RESULT, RL_BUTTONS, // Record Lists View
		IAP_CHECK_NOTIFY, IAP_RESET_RECORD, IAP_REPLAY_END, IAP_MESSAGE,
		NOT_ENOUGH_RESERVED_HEART, IAP_COMPLETED,
		TIPS_OF_DAY, PLAY_CHOICE_INFO, PLAY_WATCH, PLAY_NOTWATCH,
		ACHIEVE_BLOCK_INFO,
		LEAVE_MSG_BONUS, BUY_STAR,
		OPT_RATING, OPT_VIDEOADS,
		GP_SIGNIN, GP_SIGNOUT,
		GP_MATCH_CANCELED, GP_MATCH_WAIT, GP_MATCH_INCOMING, GP_MATCH_ACCEPTED, GP_MATCH_DECLINED,
		OPT_CHECKOFF_HELP,
		GP_MATCH_STARTING,
		GP_MATCH_NOTENOUGHSTAR,
		/// <summary>
		/// This entry packs nine status messages separated by '/'. In English they run from
		/// "Connecting" through "Google play connecting", and the Korean entry has the same nine in
		/// the same order. A message is chosen by its segment position, so a new status must be
		/// added at the same position in all five languages.
		/// </summary>
		INFO_TEXT,
		OPT_KAMCORD, KAMCORD_INFO,
		OPT_HEATREDUCE,
		INFO_STALEMATE_IMPOSSIBLE,
		INFO_INCOMMING_MSG,
		GUEST_LOGIN, GUEST_DONTDOTHAT,
		OPT_REPORT, OPT_COMM_LAG,
		CHAMP_1, CHAMP_2, CHAMP_3,
		REMOVE_ADS, REMOVE_ADS_THX, REMOVE_ADS_RECOVERY,
		REGAME_REQUESTED, REGAME_DECLINED, REGAME_NOT_ENOUGH_STAR, REGAME_WAIT4RESPONSE, REGAME_OPPONENT_QUIT
	}
	
	/// <summary>
	/// Korean table. Entry i is the text for the Type member whose value is i. Positions 22–26 and
	/// 53–72, under the reposition dialogs and the city names, are placeholder entries that keep
	/// the later indices aligned with the enum. Format patterns such as "{0:D}승 {1:D}패" at index 7
	/// take their arguments in the same order as the other languages.
	/// </summary>
	private static string[] txtRscKO = {
		"게임을 종료하시겠습니까?", "확인", "취소",
		"손님", "우승횟수",
		"회", "전적", "{0:D}승 {1:D}패",
		"급", "단", "무급", "초심자", "순위",
		"시작", "환경설정", "게임정보",
		"진행 중인 경기를...?", "나가기", "재시작", "계속", "무접속 2인용", "점수",
		"", "", "", "", "",
		"경기를 정말 포기하시겠습니까?", "경기 포기",
		"{0:S} 상대를 찾고 있습니다.", "상대를 찾을 수 없습니다.\n잠시후 다시 시도해주십시오.",
		"구매하실 상품을 선택하십시오.", "10개", "30개", "50개", "100개",
		"메인메뉴",
		"소리", "꺼짐", "켜짐", "배경음", "효과음", "채팅", "게임진행", "기본시점",
		"2D", "3D", "움직임", "한번에", "두번에", "계정", "제작정보 및 등급",
		"업적", "", "", "", "", "", "", "", "", "", "",
		"", "", "", "", "", "", "", "", "", "",
		"{0:D} 회 우승", "우승을 축하드립니다.\n별이 가득 채워졌습니다.", 
		"네트웍에 연결할 수 없습니다.", "게임종료", "재연결",
		"상대의 연결을 기다리고 있습니다.\n{0:D}초후 경기는 취소됩니다.",
		"백의 승리입니다.\n흑이 ","흑의 승리입니다.\n백이 ","백의 승리입니다.","흑의 승리입니다.","비겼습니다.\n",
		"나가시겠습니까?", "경기를 포기했습니다.", "접속을 종료했습니다.",
		"더 이상 둘곳이 없습니다.", "시간내에 다음수를 두지 못했습니다.", "3회 반복수를 두었습니다", "50수동안 변화없음", "{0:S}이 둘곳이 없습니다",		
		"예선전", "준결승전", "결승전", "중단된 경기가 이미 종료되어서\n복구할 수 없습니다.", "상대의 접속이 끊어졌습니다.\n{0:D}초 후 상대의 기권패로 처리됩니다.",
		"경기가 제대로 진행되지 않았습니다.\n무효경기처리되었습니다.", "상대 내쫓기", "광고를 이용해\n무료충전", "약{0:D}분후 서버점검이 시작됩니다.", "업적 달성을 축하합니다.\n별이 {0:D}개 늘었습니다.",
		"광고를 시청해주셔서 감사합니다.\n별이 {0:D}개 늘었습니다.", "승급을 할 수 있습니다.", "퀸", "룩", "비숍", "나이트",
		"대전 순위\nTOP 100", "순위\n(이전 순위)/점수/우승/승-패/이름/국가", "{0:D}년 제{1:D}분기",
		"제명:월드오델로챔피언쉽,등급:전체이용가\n상호:(주)한울소프트,제작:2013년 1월31일\n분류:제 CC-OM-130327-004호\n번호:제 2002-0000006호",
		"전체기보/자주보는 기보/공개된 기보목록", "날짜/진영/결과/상대전적/이름/국가", "백/흑", "패/무/승/수", "이전/다음/기보보기",
		"체크 알림", "전적 초기화",
		"기보 무료 이용기간이 만료되었습니다.\n영구이용권을 구매하시겠습니까?\n별 {0:D}개가 소모됩니다.",
		"\"{0:S}\" 하시겠습니까?\n별 {1:D} 개가 소모됩니다.",
		"\"별이 부족합니다.\"\n현금구매 또는 광고시청으로\n별을 얻으십시오.",
		"구매완료",
		"비공식 경기는 전적에 포함되지 않습니다./모든 경기의 리플레이가 가능합니다./분기별로 모든 선수의 전적이 초기화되며,\n원하신다면 언제든 환경설정에서 전적을 초기화할 수 있습니다./경기당 3번의 초읽기가 주어집니다.\n초읽기는 30초이내에 다음 수를 못 두면 소모됩니다./우승하면 별이 가득 찹니다./데이터 통신량이 걱정되신다면,\n옵션에서 '동영상광고'를 끄시기 바랍니다.",
		"광고동영상을 시청하시면 별 소모없이\n경기를 하실 수 있습니다.\n광고를 보시겠습니까?",
		"광고보기(+1별)", "안본다",
		"* 체크알림을 끈 상태에서만 획득 가능",
		"게임이 만족스러우시면\n많은 사람들이 플레이할 수 있도록\n평점을 남겨주십시오.",
		"상점", "평점매기기", "동영상광고",
		"구글계정으로 로그인", "로그 아웃",
		"초대가 취소되었습니다.", "상대의 초대수락을 기다립니다.", "초대장이 도착했습니다.", "상대가 초대를 수락하였습니다.", "상대가 초대를 거절하였습니다.",
		"체크 알람이 꺼졌습니다.\n이제,일반룰과 달리 왕이 잡힐 수 있습니다.\n그러니,매우 주의하셔야 합니다.",
		"경기를 시작하는 중입니다.",
		"별이 모자라서 초대를 할 수 없습니다.\n초대경기에서 초대하는 사람은 별이 1개 소모됩니다.\n초대받는 사람은 별이 소모되지 않습니다.",
		"서버에 접속합니다/접속이 종료되었습니다/정보를 읽고있습니다/연결이 끊긴 경기를 재시작합니다/초대를 수락하였습니다/비공식경기를 진행중/통신지연발생(먼거리)\n상대의 시간이 재조정되었습니다./상대의 시간이 모두 소진되었습니다.\n하지만,통신지연일 수 있으니 잠시 기다려 주십시오./Google Play 접속중",
		"비디오 리플레이",
		"이 경기의 리플레이를\n보거나 공유하세요.",
		"발열 조절",
		"체크메이트를 시킬 충분한 기물이 없습니다.",
		"대화기록({0:D}/{1:D})",
		"손님으로 접속", "손님으로 접속시는 할 수 없는 기능입니다.",
		"버그신고", "통신지연경고",
		"챔피언", "그랜드 마스터", "마스터",
		"광고 제거", "광고제거를 구매주셔서 감사합니다.\n광고가 모두 제거 되었습니다.", "광고제거\n복원",
		"상대가 재경기를 요청해왔습니다.\n{0:D}",
		"상대가 재경기를 거절했습니다.",
		"상대의 별이 모자라 재경기를 할 수 없습니다.",
		"상대의 응답을 기다리고 있습니다.",
		"상대의 접속이 종료되었습니다.",
	};
	
	/// <summary>
	/// English table. get also falls back to it for every locale it has no case for, so it is the
	/// one most likely to be shown when a locale is unrecognised. Its entry count and order must
	/// track the enum exactly like the other tables. For example, index 7 holds "{0:d}W-{1:d}L",
	/// where lowercase d is the same decimal integer specifier as D.
	/// </summary>
	private static string[] txtRscEN = {
		"Do you want to quit?", "OK", "Cancel",
		"Guest", "Victory", "",
		"Record", "{0:d}W-{1:d}L",
		"Guep", "Dan", "NewBie", "Novice", "Rank",
		"Start", "Options", "Credit",
		"What about match...?", "Exit", "Restart", "Resume", "Offline 2 Players", "RP(Ranking Point)",
		"", "", "", "", "", 
		"Do you really want to give up?", "Give up",
		"Finding opponent for {0:S}", "Matching failed.\nTry again later, please.",
		"Choose item to purchase, please.", "10 Stars", "30 Stars", "50 Stars", "100 Stars",
		"Main Menu",
		"Audio", "OFF", "ON", "Music", "Effect", "Chat", "Game Play", "Default View",
		"2D", "3D", "Move", "One Click", "Double Click", "Account", "Version & Rating",
		"Achievement", "", "", "", "", "", "", "", "", "", "", 
		"", "", "", "", "", "", "", "", "", "", 
		"{0:D}th Victory", "Congratulations!!!\nYou've filled up with the stars.",
		"Can not connect to server.", "Quit Game", "Reconnect",
		"Please, wait for opponent.\nThe Match'll be canceled after {0:D}sec.",
		"White win.\nBlack ","Black win.\nWhite ","White win","Black win","Draw game\n",
		"Do you want to leave?", "give up", "disconnected",
		"There's no move.", "do not make next move in time.", "Threefold repetition.", "No capture in 50 moves", "{0:S} has no available move.",
		"Quarter-Finals", "Semi-Finals", "Finals", "The last game is already closed.\nIt couldn't be resumed.", "The other player is disconnected.\nAfter {0:D} seconds, victory is yours.",
		"The game is interrupted,\nit is not a valid game.", "Ban", "Get Free Stars", "Server will restart in {0:D} minute(s).", "Congratulations! Got an Achievement.\n And, you've got {0:D} Stars bonus.",
		"Thank you for watching ad.\nAnd, you've got {0:D} Stars bonus.", "Choose Promotion", "Queen", "Rook", "Bishop", "Knight",
		"Ladder Ranking\nTOP 100", "Rank\n(Last Rank)/RP/Victory/Win-Lose/Name/Nation", "{0:D}' Season {1:D}",
		"",
		"Recorded Games/Favorite Games/Published Games", "Date/Side/Result/VS Record/Name/Nation", "White/Black", "Lose/Draw/Win/Moves", "Prev./Next/Review",
		"Check Alarm", "Reset the records",
		"That free replay record has expired.\nWould you like to buy permanent license?\nIt costs {0:D} stars.",
		"Are you sure you want to \n\"{0:S}\"?\nIt costs {1:D} stars.",
		"\"You don’t have enough stars.\"\nYou can get the stars by\nwatching ads or purchase.",
		"Purchase Complete",
		"The result of unofficial game will not be recorded./You can review all the games played anytime./The records will be reset quarterly.\nAnd you can reset anytime in the settings menu./You can use the countdown three times.\nIf you do not make move in 30 sec, it'll be consumed./When you win the finals,\nyou've filled up with the stars./If you are worried about the wire traffic,\nplease turn off the 'video ads' in the options page./",
		"Advertising Video is prepared. You can\nplay by watching video or consuming Star.\nDo you want to watch video?",
		"Ads(+1 Star)", "Don't watch",
		"* - Check Alarm Off Required",
		"Is this game worth-playing?\nWould you like to rate this app for us?\nIt can make a big difference.",
		"Shop", "Rate", "Reward Ads",
		"Sign in with Google", "Sign out",
		"Invitation was canceled.", "Waiting for acceptance.", "Incomming an invitation.", "Accepted an invitation.", "Declined an Invitation.",
		"The check-alarm has been turned off.\nYou can make a mistake and may not even know\ncheck. You have to pay more attention.",
		"Preparing Match",
		"Not enough stars.\nUnofficial match cost a Stars for inviter,\nfree for invitee.",
		"Connecting/Disconnected/Loading/Resuming/Accepted an invitation/Processing Unofficial Match/Communication lag\nThe opponent's time was adjusted./The opponent's time was expired.\nBut,wait a moment to comm lag,please./Google play connecting",
		"Video Replay",
		"Watch or Share\nthe replay of\nlast match",
		"Heat Reduce",
		"Impossibility of checkmate",
		"Chat Log({0:D}/{1:D})",
		"Login as guest", "Non-anonymous login required",
		"Bug Report", "Comm Lag Warn",
		"Champion", "Grand Master", "Master",
		"Remove ADs", "Thank you for purchasing the ads-free.\nAll ads have been removed.", "Recovery",
		"The opponent wants to play again.\n{0:D}",
		"The opponent declined re-game.",
		"The opponent doesn't have a star.",
		"Waiting for response.",
		"The opponent quits.",
	};
	
	/// <summary>
	/// Japanese table, indexed by Type values in the same way as the other four. Placeholder
	/// numbers inside an entry must match the arguments supplied for that key. For example, the
	/// chat-log entry uses {0:D} and {1:D}, just as the other languages do.
	/// </summary>
	private static string[] txtRscJP = {
		"ゲームを終了しますか?", "確認", "キャンセル",
		" ゲスト", "優勝回数", "回", "戦績", "{0:D}勝 {1:D}敗", "級",
		"段", "級なし", "初心者", "順位",
		"スタート", "設定", "ゲーム情報",
		"今のゲームを..?", "ロビーに出る", "リスタート", "戻る", "無接続2人用", "点数",
		"", "", "", "", "",
		"本当に諦めますか？", "あきらめる",
		"{0:S}対戦相手を探しています。", "対戦相手が見つかりませんでした。\nしばらくしてからもう一度お試しください。",
		"購入する項目を選択してください", "10個", "30個", "50個", "100個",
		"メインメニュー",
		"サウンド", "オフ", "オン", "背景音", "効果音", "チャット", "ゲーム進行", "基本視点",
		"2D", "3D", "動き", "１回で", "２回で", "アカウント", "製作情報および等級",
		"アチーブメント", "", "", "", "", "", "", "", "", "", "", 
		"", "", "", "", "", "", "", "", "", "", 
		"{0:D}回優勝", "優勝おめでとうございます。\n星が全部充電",
		"ネットワーク接続エラー", "ゲーム終了", "再接続",
		"対戦相手の接続を待っています。\n{0:D}秒後、試合はキャンセルになります。",
		"白の勝利です。\n黒が","黒の勝利です。\n白が","白の勝ちです。","黒の勝ちです。","引き分けになりました。\n",
		"ロビーに出ますか?", "対戦を諦めました。", "接続を終了しました。",
		"置ける場所がありません。", "制限時間が過ぎました。", "三重の繰り返し", "50手の間、変動なし", "{0:S} 動かせる駒なし",
		"予選", "準決勝", "決勝戦", "中断した対戦が既に終了され、\nゲームに復旧できません。", "相手との接続が切れました。\n{0:D}秒後、相手の負けとなります。",
		"対戦エラー\n無効試合になりました。", "対戦相手を追い出す", "無料チャージ", "約{0:D}分後、サーバーの点検を行います。", "アチーブメント達成！おめでとう！\nスターが{0:D}個増えました。",
		"広告を見ていただきありがとうございます\nスターが{0:D}個増えました。", "昇格を行うことができます。", "クイーン", "ルーク", "ビショップ", "ナイト",
		"対戦順位\nTOP 100", "順位\n(前順位)/点数/優勝/勝-敗/名前/国", "{0:D}' 第{1:D}四半期",
		"",
		"全棋譜/お気に入りの棋譜/公開棋譜", "日時/白黒/結果/対戦成績/名前/国", "白/黒", "敗/引き分け/勝/手", "前/次/棋譜見る",
		"チェック通知", "戦績リセット",
		"棋譜無料利用期間が満了しました。\n永久利用権を購入しますか?\n{0:D}個の星を消耗します。",
		"\"{0:S}\"ますか?\n個{1:D}を消耗します。",
		"\"星が足りません。\"\n現金購入または、業績を\n達成して星を得ましょう。",
		"購入完了",
		"非公式試合は戦績に含まれていません。/全競技はリプレイ出来ます。/四半期ごとに ランキングがリセットされます。\n必要な時に何時でも設定から戦績をリセット出来ます。/三回の秒読みを提供します。\n30秒以内に次の手を置かないと秒読みが 消耗されます。/優勝すると星が満ちます。/あなたはワイヤートラフィックを心配している場合は、\n個のオプションページの「動画広告」をオフにしてください。/",
		"あなたがビデオを見たりスターを消費\nして再生することができます。\nあなたがビデオを見たいですか？",
		"広告(+1星)", "見ていない",
		"* - Check Alarmオフ要求",
		"ゲームが満足していますか？\nその後、多くの人がプレイできるように\nレーティングを残してください。",
		"ショップ", "評価", "動画広告",
		"Googleにログイン", "ログアウト",
		"招待がキャンセルされました。", "相手の招待を受け入れることを待ちます。", "招待の受信", "相手が招待を受け入れるました。", "相手が招待を辞退しました。",
		"チェック通知がオフになりました。\n今、一般的なルールとは異なり、王がキャッチすることができます。\nだから、非常に注意する必要があります。",
		"試合を開始しています",
		"星が足りなくて招待をすることができません。\n招待試合で招待する人は、星が1つ消費されます。\n招待の受信者は、星が消費されません。",
		"サーバーに接続します/接続が終了しました/情報を読んでいます/接続が切断されたゲームを再起動します/招待を受け入れました/非公式試合を進行中/通信ラグが発生しました。\n相手の時刻が調整されました。/相手の時間の有効期限が切れていた。\nしかし、通信ラグをお待ちください。/Google play 接続中",
		"ビデオリプレイ",
		"この試合の\nリプレイを見たり、\n共有してください。",
		"発熱調節",
		"チェックメイトをさせるに駒がありません。",
		"会話履歴({0:D}/{1:D})",
		"ゲストにログイン", "ゲストにログイン時にはできない機能です。",
		"バグを報告", "通信遅延警告",
		"チャンピオン", "グランド マスター", "マスター",
		"広告を削除します。", "広告削除を購入していただきありがとうございます。\n広告がすべて削除されました。", "広告削除\n回復",
		"相手が再試合を要請してきました。\n{0:D}",
		"相手が再試合を拒否しました。",
		"相手の星が足りなくて、再試合をすることはできません。",
		"相手の応答を待っています。",
		"相手の接続が終了しました。",
	};

	
	/// <summary>
	/// Simplified Chinese table. Unlike the Korean, English and Japanese tables it is public, so
	/// other code can read it directly without going through get or the locale check.
	/// </summary>
	public static string[] txtRscCN = {
	"您要退出游戏吗？", "确认", "取消",         
"来宾", "优胜次数", "回", 
"战绩", "{0:D}胜 {1:D}负", "级", 
"段", "无级", "初学者", "排名",          
"开始", "设定", "游戏信息",                    
"您要正在进行的比赛吗…？", "退出", "重新开始", "继续", "离线2人模式", "评分", 
"", "", "", "", "", 
"你要放弃比赛吗？", "放弃",
"正在寻找对手{0:S}。", "无法找到对手。\n请稍后再试。",
"请选择要购买的商品。", "10个", "30个", "50个", "100个",
"主菜单",
"音频", "关", "开", "音乐", "效果", "语音", "游戏玩法", "默认视图",
"2D", "3D", "举", "点击", "双击", "账户", "版本和评级",
"成就", "", "", "", "", "", "", "", "", "", "",
"", "", "", "", "", "", "", "", "", "",
"{0:D}次优胜", "恭喜！\n您的星星已被充满。",
"无法连接到服务器。",
"退出游戏", "重新连接",
"等待你的对手请。\n这场比赛将{0:D}秒后取消。",
"白必胜。\n黑","黑必胜。\n白","白必胜按分数。\n","黑必胜按分数。\n","平局游戏。\n",
"你想离开吗？", "放弃", "断开的",
"没有能放的地方。", "过了限制时间。", "三回能反复。", "在50之间，没有变化", "{0:S}给我。",
"预选", "准决赛", "决赛", "最后一场比赛已经关闭。\n它不能被恢复。", "其他球员被断开。\n{0:D}秒后胜利就是你的了。",
"游戏被中断\n它不是一个有效的游戏。", "禁令", "获取免费颗星", "服务器将重新启动在{0:D}分钟。", "恭喜！得到的成就。\n而且你有{0:D}星级奖金。",
"谢谢你看广告。\n星增加了{0:D}个。", "昇级可能", "女王", "车", "主教", "骑士",
"对战排名\nTOP 100", "排名\n(上次排名)/评分/优胜次数/胜-负/姓名/国家", "{0:D}年第{1:D}赛季",
"World Reversi Championship'是评为\n'全年龄可能扮演'\n由韩国媒体分级委员会。",
"我的游戏/最喜欢的游戏/发布游戏", "日期/侧/结果/VS记录/姓名/国家", "白/黑", "负/平/胜/移动", "上一页/下一页/重新上场",
"CHECK报警", "重置记录",
"免费重播记录已过期。\n你想购买永久许可证？\n它的费用{0:D}星。",
"你确定你要使用\"{0:S}\"?\n它的费用{1:D}星级。",
"\"你没有足够的星星。\"\n您可以通过观看广告或\n购买获得的星星。",
"购买完成",
"非官方比赛的结果将不被记录。/您可以查看所有随时随地玩游戏。/该记录将被重置季度。\n你可以在设置菜单中随时重置。/您可以使用倒计时三次。\n如果你不把招30秒它会被消耗掉。/当你赢得了总决赛\n你充满了星星。/如果您购买的一次\n插播式广告将被删除。/如果你担心电线交通\n请关“视频广告”的选项页。",
"广告视频准备。你可以\n通过看视频或消费之星玩。\n你想观看的视频？",
"广告(+1星)", "不看",
"* CHECK-告警要求关",
"这是游戏值得一玩？\n你想检讨的东西给我们？\n它可以使一个很大的区别。",
"商店", "评分", "视频广告",
"用谷歌账号登入", "登出",
"邀请已取消。", "等待对方接受邀请。", "有新的邀请。", "接受了邀请。", "拒绝了邀请。",
"警告'已被关闭。\n现在你可能会在不知不觉中犯错误。\n请格外注意。",
"正在准备比赛",
"没有足够的星星。\n邀请比赛需要消耗1颗星星。\n被邀请的不消耗星星。",
"连接/连接被断开。/读取信息。/正在尝试恢复断开的比赛。/接受邀请。/正在进行非正式的比赛/发生通信延迟(远距离)\n对方的时间已被重新调整。/对方已经用尽了时间。\n但是因为可能是通信延迟所以请稍等。/正连接Google Play",
"比赛录像",
"观看录像或者分享。",
"发热调节",
"为让做Checkmate而没有足够的器物。",
"会话记录({0:D}/{1:D})",
"以游客身份连接", "以游客身份连接时无法使用此功能",
"报告系统错误", "通信延迟警告",
"王者", "宗师", "大师",
"删除广告", "谢谢你购买删除广告功能。\n广告已被全部删除。", "删除广告\n恢复",
"对方请求了再比赛。\n{0:D}",
"对方拒绝了再比赛。",
"对方的星不够，不能做再比赛。",
"等着对方的回答。",
"对方的连接结束了。",
	};
	
	/// <summary>
	/// Traditional Chinese table. It mirrors the simplified table entry for entry, so both must be
	/// edited together when a key is added. Like that table it is public, while the other three are
	/// private.
	/// </summary>
	public static string[] txtRscTW = {
	"您要退出遊戲嗎？", "確認", "取消",         
"遊客", "優勝次數", "回", 
"戰績", "{0:D}勝 {1:D}負", "級", 
"段", "無級", "初學者", "排名",          
"開始", "設定", "遊戲信息",                    
"您要正在進行的比賽嗎…？", "退出", "重新開始", "繼續", "離線2人模式", "得分", 
"", "", "", "", "", 
"你要放棄比賽嗎？", "放棄",
"正在尋找對手{0:S}。", "無法找到對手。\n請稍後再試。",
"請選擇要購買的商品。", "10個", "30個", "50個", "100個",
"主菜單",
"音頻", "關", "開", "音樂", "效果", "語音", "遊戲玩法", "默認視圖",
"2D", "3D", "舉", "點擊", "雙擊", "賬戶", "版本和評級",
"成就", "", "", "", "", "", "", "", "", "", "",
"", "", "", "", "", "", "", "", "", "",
"{0:D}次優勝", "恭喜！\n您的星星已被充滿。",
"無法連接到服務器。",
"退出遊戲", "重新連接",
"等待你的對手請。\n這場比賽將{0:D}秒後取消。",
"白必勝。\n黑","黑必勝。\n白","白必勝按分數。\n","黑必勝按分數。\n","平局遊戲。\n",
"你想離開嗎？", "放棄", "斷開的",
"沒有能放的地方。", "過了限制時間。", "三回能反複。", "在50之間，沒有變化", "{0:S}給我。",
"預選", "准決賽", "決賽", "最後一場比賽已經關閉。\n它不能被恢複。", "其他球員被斷開。\n{0:D}秒後勝利就是你的了。",
"遊戲被中斷\n它不是一個有效的遊戲。", "禁令", "獲取免費顆星", "服務器將重新啓動在{0:D}分鍾。", "恭喜！得到的成就。\n而且你有{0:D}星級獎金。",
"謝謝你看廣告。\n星增加了{0:D}個。", "昇級可能", "女王", "車", "主教", "騎士",
"對戰排名\nTOP 100", "排名\n(上次排名)/得分/優勝次數/勝-負/姓名/國家", "{0:D}年第{1:D}賽季",
"World Reversi Championship'是評爲\n'全年齡可能扮演'\n由韓國媒體分級委員會。",
"我的遊戲/最喜歡的遊戲/發布遊戲", "日期/側/結果/VS記錄/姓名/國家", "白/黑", "負/平/勝/移動", "上一頁/下一頁/重新上場",
"CHECK報警", "重置記錄",
"免費重播記錄已過期。\n你想購買永久許可證？\n它的費用{0:D}星。",
"你確定你要使用\"{0:S}\"?\n它的費用{1:D}星級。",
"\"你沒有足夠的星星。\"\n您可以通過觀看廣告或\n購買獲得的星星。",
"購買完成",
"非官方比賽的結果將不被記錄。/您可以查看所有隨時隨地玩遊戲。/該記錄將被重置季度。\n你可以在設置菜單中隨時重置。/您可以使用倒計時三次。\n如果你不把招30秒它會被消耗掉。/當你贏得了總決賽\n你充滿了星星。/如果您購買的一次\n插播式廣告將被刪除。/如果你擔心電線交通\n請關“視頻廣告”的選項頁。",
"廣告視頻准備。你可以\n通過看視頻或消費之星玩。\n你想觀看的視頻？",
"廣告(+1星)", "不看",
"* CHECK-告警要求關",
"這是遊戲值得一玩？\n你想檢討的東西給我們？\n它可以使一個很大的區別。",
"商店", "評分", "視頻廣告",
"用谷歌賬號登入", "登出",
"邀請已取消。", "等待對方接受邀請。", "有新的邀請。", "接受了邀請。", "拒絕了邀請。",
"警告'已被關閉。\n現在你可能會在不知不覺中犯錯誤。\n請格外注意。",
"正在准備比賽",
"沒有足夠的星星。\n邀請比賽需要消耗1顆星星。\n被邀請的不消耗星星。",
"連接/連接被斷開。/讀取信息。/正在嘗試恢複斷開的比賽。/接受邀請。/正在進行非正式的比賽/發生通信延遲(遠距離)\n對方的時間已被重新調整。/對方已經用盡了時間。\n但是因爲可能是通信延遲所以請稍等。/正連接Google Play",
"比賽錄像",
"觀看錄像或者分享。",
"發熱調節",
"爲讓做Checkmate而沒有足夠的器物。",
"會話記錄({0:D}/{1:D})",
"以遊客身份連接", "以遊客身份連接時無法使用此功能",
"報告系統錯誤", "通信延遲警告",
"王者", "宗師", "大師",
"刪除廣告", "謝謝你購買刪除廣告功能。\n廣告已被全部刪除。", "刪除廣告\n恢複",
"對方請求了再比賽。\n{0:D}",
"對方拒絕了再比賽。",
"對方的星不夠，不能做再比賽。",
"等著對方的回答。",
"對方的連接結束了。",
	};
	
	/// <summary>
	/// Returns the raw table entry without formatting it. For example, get(Type.RECORD_FORMAT)
	/// under an English locale reads txtRscEN[7] and returns "{0:d}W-{1:d}L". A caller then fills
	/// in the win and loss counts.
	/// </summary>
	public static string get(Type type) {
		// The locale is read fresh on each call and nothing is cached, so a locale change shows up
		// on the very next lookup. Because these are switch case labels, C# requires csLocale.KO,
		// JP, CN and TW to be constants.
		switch(csLocale.getLocale()) {
		case csLocale.KO:
			// Casting the enum to int yields the member's declared value. That value is used
			// directly as the array position, with no bounds or range check beforehand.
			return txtRscKO[(int)type];
		case csLocale.JP:
			return txtRscJP[(int)type];
		case csLocale.CN:
			return txtRscCN[(int)type];
		case csLocale.TW:
			return txtRscTW[(int)type];
		// Any locale value other than the four cases above, including ones added to csLocale
		// later, falls through to English.
		default:
			return txtRscEN[(int)type];
		}
	}
}
