/*
 * Holds six camouflage textures and the upgrade caps for health, speed and fire rate, and exposes
 * them through a static instance that Start sets. SelectTex stores a chosen texture ID on the
 * logged-in player's record. GetTextureByID turns that ID back into a texture for the tank viewer.
 */
using UnityEngine;

namespace NorthWind
    {
        public class tankManager : MonoBehaviour
        {
            public static tankManager instance;

            // Camouflage Textures
            public Texture camouflag;
            public Texture camouflag2;
            public Texture camouflag3;
            public Texture camouflag4;
            public Texture camouflag5;
            public Texture camouflag6;

            // Max Upgrade levels
            public float maxHealth = 20f;
            /// <summary>
            /// tankStats divides a tank's current stats by these caps to size its bars, so a
            /// moveSpeed of 6 against the cap of 12 fills half the speed bar.
            /// </summary>
            public float maxSpeed = 12f;
            public float maxFire = 2f;

            void Start()
            {
                instance = this;
            }

            public void SelectTex(int tex)
            {
              accountManager.logged_player.tank_tex = tex;
            }

            public static tankManager GetInstance()
            {
                return instance;
            }

            // Current Tex in ID
            public Texture GetTextureByID(int id)
            {
                // ID 0 and any value outside 1 to 6 give null, meaning no camouflage. For example,
                // 3 returns camouflag3.
                switch (id)
                {
                    case 0:
                        return null;
                    case 1:
                        return camouflag;
                    case 2:
                        return camouflag2;
                    case 3:
                        return camouflag3;
                    case 4:
                        return camouflag4;
                    case 5:
                        return camouflag5;
                    case 6:
                        return camouflag6;
                    default:
                        return null;
                }
            }
        }
    }
