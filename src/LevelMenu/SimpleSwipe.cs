/*
 * Measures pointer drag for the menu on each frame. While isOn is set, a press starts tracking,
 * and on each later frame dx and dy hold the mouse movement since the previous frame multiplied by
 * the frame time. Releasing the button turns isOn off, and the deltas then read zero until
 * SetIsOn(true) is called again. dt is a countdown of 1000 seconds started on each press, and
 * tracking stops once it falls below zero.
 */
using UnityEngine;
namespace LevelMenu
{
    public class SimpleSwipe : MonoBehaviour
    {
        public float dx;
        public float dy;
        public bool isOn = true;
        public bool isUnscaledDeltaTime;

        private float mouseCurrX;
        private float mousePrevX;
        private float mouseCurrY;
        private float mousePrevY;
        private bool b;
        private float dt;

        public void SetIsOn(bool b)
        {
            isOn = b;
            if (!isOn) {
                mouseCurrX = 0;
                mousePrevX = 0;
                mouseCurrY = 0;
                mousePrevY = 0;
                dy = 0;
                dx = 0;
            }
        }

        void Update()
        {
            if (isOn) {
                if (Input.GetMouseButtonDown(0)) {
                    // On the press frame the previous and current points are the same, so dx and
                    // dy come out as zero.
                    dt = 1000;
                    b = true;
                    dy = 0;
                    mouseCurrX = Input.mousePosition.x;
                    mousePrevX = mouseCurrX;
                    mouseCurrY = Input.mousePosition.y;
                    mousePrevY = mouseCurrY;
                }
                if (Input.GetMouseButtonUp(0)) {
                    isOn = false;
                    dy = 0;
                    dx = 0;
                }
                if (dt < 0) {
                    dt = 0;
                    b = false;
                }
                else {
                    if (isUnscaledDeltaTime) {
                        dt -= Time.unscaledDeltaTime;
                    }
                    else {
                        dt -= Time.deltaTime;
                    }
                    if (b) {
                        mousePrevX = mouseCurrX;
                        mouseCurrX = Input.mousePosition.x;
                        dx = mouseCurrX - mousePrevX;				
                        mousePrevY = mouseCurrY;
                        mouseCurrY = Input.mousePosition.y;
                        dy = mouseCurrY - mousePrevY;
                    }
                }
                // Multiplying by the frame time weights the values by how long the frame took. For
                // example, a 10-pixel move at 60 fps gives about 0.17.
                if (isUnscaledDeltaTime) {
                    dx *= Time.unscaledDeltaTime;				
                    dy *= Time.unscaledDeltaTime;	
                }
                else {
                    dx *= Time.deltaTime;
                    dy *= Time.deltaTime;
                }
            }
            else {
                dx = 0;
                dy = 0;
            }
        }
    }
}
