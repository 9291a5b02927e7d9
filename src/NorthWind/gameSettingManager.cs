/*
 * Holds match settings as public integers. Start resets them to 3 bots per team, a max score of 30
 * and a respawn time of 5, and GetInstance returns the last instance that started.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NorthWind
{
    public class gameSettingManager : MonoBehaviour
    {
        void Start()
        {
            gsm = this;

            BotsPerTeam = 3;
            maxScore = 30;
            respawnTime = 5;
        }

        public static gameSettingManager GetInstance()
        {
            return gsm;
        }

        static gameSettingManager gsm;

        public int BotsPerTeam;
        public int maxScore;
        public int respawnTime;
    }

}
