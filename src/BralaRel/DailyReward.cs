/*
 * Shows one day's reward image: at Start, GetCurrentDay sets currentDay to 0 and todayImage takes
 * that entry's sprite from dayImages.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BralaRel
{
    public class DailyReward : MonoBehaviour
    {
        public Image[] dayImages;
        public Image todayImage;

        public int currentDay;

        void GetCurrentDay()
        {
            currentDay = 0;
        }

        void Start()
        {
            GetCurrentDay();
            todayImage.sprite = dayImages[currentDay].sprite;

        }
    }

}
