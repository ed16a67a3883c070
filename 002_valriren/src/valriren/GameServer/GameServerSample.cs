/*
 * Unity component that draws four buttons on a 2x2 grid and uses them to drive a game-server
 * client: log in with the Inspector token, log out, upload test save data, and fetch that data
 * back. Start takes the client from GameServerAPI.Client and subscribes to its disconnect event.
 * Every button handler uses that client, so Start must run before any button is pressed. Uploaded
 * data is built from the foo and hello fields. Fetched values are copied into two private fields
 * only when the return code is zero.
 */
using UnityEngine;
using ZenneRex.GameServerSDK;

namespace valriren.GameServer
{
	public class GameServerSample : MonoBehaviour
	{
		public string loginToken;
		public string foo = "bar";
		public string hello = "world";

		/// <summary>
		/// This stays null until Start assigns it.
		/// </summary>
		IGameClient _client;
		string _fooFromResponse;
		string _helloFromResponse;

		void Start()
		{
			_client = GameServerAPI.Client;
			_client.OnDisconnect += OnWebSocketDisconnect;
		}

		void Update()
		{
		}

		/// <summary>
		/// Maps a grid cell to a 200x75 button with 50-pixel margins. For example, cell (1,1) gives
		/// x = 50 + 250 = 300 and y = 50 + 125 = 175.
		/// </summary>
		Rect GetRect(int cellX, int cellY)
		{
			int buttonWidth = 200;
			int buttonHeight = 75;
			int buttonMargin = 50;
			return new Rect(
				buttonMargin + (buttonWidth + buttonMargin) * cellX,
				buttonMargin + (buttonHeight + buttonMargin) * cellY,
				buttonWidth,
				buttonHeight);
		}

		void OnGUI()
		{
			if (GUI.Button(GetRect(0, 0), "Login")) {
				Login();
			}
			if (GUI.Button(GetRect(1, 0), "Logout")) {
				Logout();
			}
			if (GUI.Button(GetRect(0, 1), "UpdateDefense")) {
				UpdateDefense();
			}
			if (GUI.Button(GetRect(1, 1), "GetDefense")) {
				GetDefense();
			}
		}

		void Login()
		{
			UniLog.Log("Login");
			_client.Login(new LoginRequest {
				token = loginToken,
			}, response => {
				UniLog.Log(string.Format("[OK] session: {0}, name: {1}", response.session, response.name));
			}, error => {
				UniLog.LogError(string.Format("[ERROR] [{0}] {1}", error.type, error.message));
			});
		}

		// サーバーに送信するセーブデータを更新
		void UpdateDefense()
		{
			UniLog.Log("UpdateDefense");

			// コマンドを作成
			UpdateDefense<DefenseTestData> m = new UpdateDefense<DefenseTestData>();
			// The level sent is fixed at 10, whatever foo and hello hold.
			m.level = 10;
			m.defense = new DefenseTestData();
			m.defense.foo = foo;
			m.defense.nested = new DefenseTestData.TestNestedObject();
			m.defense.nested.hello = hello;

			// コマンドを発行
			_client.Game(m);
		}

		// サーバーからセーブデータを取得
		void GetDefense()
		{
			UniLog.Log("GetDefense");
			// コマンドを作成
			GetDefense<DefenseTestData> m = new GetDefense<DefenseTestData>();
			// The callback logs every return code but copies the nested values only when ret is 0;
			// otherwise the fields keep their earlier values.
			_client.Game(m, response => {
				UniLog.Log(string.Format("[OK] ret: {0}", response.ret));
				if (response.ret == 0) {
					// サーバーから取得したデータを受け取る
					this._fooFromResponse = response.defense.foo;
					this._helloFromResponse = response.defense.nested.hello;
				}
			});
		}		void Logout()
		{
			_client.Logout();
		}	

		void OnWebSocketDisconnect(object sender, GameServerDisconnectEventArgs e)
		{
			UniLog.Log("WebSocket disconnected, reason: " + e.Reason);
		}	}

	// 保存するデータ型定義
	public class DefenseTestData {
		public string foo;
		public TestNestedObject nested;

		// ネストしたオブジェクトを使う場合はその型も定義
		public class TestNestedObject {
			public string hello;
		}
	}
}
