/*
 * Serializable two-string shape with promotion and result fields.
 */
using System;

using JsonFx.Json;


namespace ZalreTix
{
    [Serializable]
    public class PCBangPromotionCheck
    {
        public string promotion;
        public string result;
    }   
}
