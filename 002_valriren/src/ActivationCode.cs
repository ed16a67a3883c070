/*
 * Redeems a typed code with the game server and replaces the input panel with a success or failure
 * panel. Start hides both result panels and sets the hint text. Submit sends the code through
 * UI_AlertNetwork.ShowConnectingServer, and its callbacks choose which panel to show. Panels are
 * shown and hidden by setting localScale to one or zero, not by activating objects.
 */
using valriren;
using valriren.GameServer;
using valriren.UI;
using UnityEngine;

public class ActivationCode : MonoBehaviour
{
    public UIInput _input;
    public UILabel _inputvalue;
    public UILabel Label_SuccessfulValue;
    public Transform Trans_Input;
    public Transform Trans_Successful;
    public Transform Trans_Failed;

    public void Start()
    {
        Trans_Successful.localScale = Vector3.zero;
        Trans_Failed.localScale = Vector3.zero;
        _inputvalue.text = UtilLocalization.GetDisplayName("ExchangeGiftsTips");
    }

    public void Close()
    {
        Destroy(gameObject);
    }

    public void Submit()
    {
        // Empty input sends nothing and leaves every panel as it is.
        if (!string.IsNullOrEmpty(_input.value))
        {
            ExchangeCodeRequest request = new ExchangeCodeRequest()
            {
                code = _input.value,
            };

            UI_AlertNetwork.ShowConnectingServer<ExchangeCodeResponse>(request,
            delegate(ExchangeCodeResponse response)
            {
                UniLog.Log("ExchangeCodeResponse : " + response.ret);

                // Only a positive diamond count counts as success; ret is only logged. A zero
                // reward shows the failure panel, the same as a server error.
                if (response.diamond > 0)
                {
                    // The reward is credited to the local asset data here, so the balance changes
                    // as soon as the response arrives.
                    GameMgr.Data.userAsset.AddDiamond(response.diamond);
                    Label_SuccessfulValue.text = response.diamond.ToString();
                    Trans_Successful.localScale = Vector3.one;
                    Trans_Input.localScale = Vector3.zero;
                }
                else
                {
                    Trans_Failed.localScale = Vector3.one;
                    Trans_Input.localScale = Vector3.zero;
                }
            },
            delegate(ZenneRex.GameServerSDK.GameServerError error)
            {
                // A network or server error is logged and then handled exactly like a response
                // with no diamonds.
                UniLog.Log("ExchangeCodeResponse : " + error.ErrorCode + " , " + error.message);
                Trans_Failed.localScale = Vector3.one;
                Trans_Input.localScale = Vector3.zero;
            });
        }
    }
}
