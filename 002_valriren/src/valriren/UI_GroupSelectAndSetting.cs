/*
 * Defines a MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

namespace valriren
{
    public class UI_GroupSelectAndSetting : MonoBehaviour
    {

        void Start()
        {

        }

        void Update()
        {

        }
    }
}
