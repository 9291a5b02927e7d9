/*
 * Shows one tank model at a time, together with its matching UI panel. Camera and rotation: while
 * isEnabled is set, the camera is turned on and orbits the viewer. Browsing: NextTank and
 * PreviousTank step through the models with wrap-around, and both go through SelectTank. Texture:
 * each switch reapplies the logged-in player's camouflage, looked up through tankManager.
 */
using System.Collections.Generic;

using UnityEngine;

namespace NorthWind
    {
        public class tankViewer : MonoBehaviour {
            private static tankViewer tw;

            public Transform CameraModel;

            public bool isEnabled;

            public GameObject[] tankModels;
            public GameObject[] uiObject;

            // Current ID
            public int currentTank;

            // Use this for initialization
            void Start()
            {
                tw = this;
            }

            public static tankViewer GetInstance()
            {
                return tw;
            }

            // Update is called once per frame
            void Update()
            {

                if (isEnabled == true)
                {
                    CameraModel.GetComponent<Camera>().enabled = true;
                    // The camera orbits the viewer's own position around the world up axis at 20
                    // degrees per second.
                    CameraModel.transform.RotateAround(this.transform.position, Vector3.up, 20 * Time.deltaTime);
                }
                else
                {
                    CameraModel.GetComponent<Camera>().enabled = false;
                }
            }

            public void ChangeTexture(int id)
            {
                // The texture always comes from the logged-in player's tank_tex, not from the id
                // argument. Only the currently shown model is changed.
                var tankRenderers = new List<Renderer> ();
                tankRenderers.Add(tankModels[currentTank].transform.Find("TankRenderers/TankChassis").GetComponent<Renderer>());
                tankRenderers.Add(tankModels[currentTank].transform.Find("TankRenderers/TankTracksLeft").GetComponent<Renderer>());
                tankRenderers.Add(tankModels[currentTank].transform.Find("TankRenderers/TankTracksRight").GetComponent<Renderer>());
                tankRenderers.Add(tankModels[currentTank].transform.Find("TankRenderers/TankTurret").GetComponent<Renderer>());

                // The chassis material is copied so the shared material asset stays unchanged.
                // That one new material then goes to all four renderers.
                var tankMain = new Material(tankRenderers[0].material);
                tankMain.SetTexture("_DetailAlbedoMap", tankManager.GetInstance().GetTextureByID(accountManager.logged_player.tank_tex));

                foreach (Renderer model in tankRenderers)
                {
                    model.GetComponent<Renderer>().material = tankMain;
                    // The Standard shader only samples the detail albedo map when this keyword is
                    // enabled.
                    model.material.EnableKeyword("_DETAIL_MULX2");
                }
            }

            private void ChangeState()
            {
                isEnabled = !isEnabled;
            }

            public void NextTank()
            {
                // With 3 models, index 2 wraps to 0. PreviousTank wraps 0 back to 2 in the same
                // way.
                if (currentTank < (tankModels.Length - 1))
                {
                    SelectTank(currentTank + 1);
                } else if (currentTank == (tankModels.Length - 1))
                {
                    SelectTank(0);
                }
            }

            public void PreviousTank()
            {
                if (currentTank > 0)
                {
                    SelectTank(currentTank - 1);
                }
                else if (currentTank == 0)
                {
                    SelectTank( (tankModels.Length - 1) );
                }
            }

            public void SelectTank(int id)
            {
                // The old model and panel are hidden before the new ones are shown, so selecting
                // the current id still leaves it visible. tankModels and uiObject must line up
                // index by index.
                tankModels[currentTank].SetActive(false);
                tankModels[id].SetActive(true);
                uiObject[currentTank].SetActive(false);
                uiObject[id].SetActive(true);
                currentTank = id;
                ChangeTexture(accountManager.logged_player.tank_tex);
            }
        }
    }
