/*
 * Holds shop dialogue entries edited in the inspector and returns the first entry for a given
 * event type, or null when none exists. Each entry pairs an event type with a speaking character,
 * a target position or ID, a speed override and its text.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopConversationAsset : ScriptableObject
{
    /// <summary>
    /// Values are grouped by thousands: greetings in the 0s, questions in the 1000s and rejections
    /// in the 2000s.
    /// </summary>
    public enum ShopConversationEventTypeEnum
    {
        // Greeting Type
        SHOP_GREETING_WELCOME       = 0 ,
        SHOP_GREETING_THANK_YOU     = 1 ,
        SHOP_GREETING_THANK_FOR_BUYING   = 2 ,
        SHOP_GREETING_THANK_TRY_TO_BUY   = 3 ,

        // Action Type
        SHOP_QUESTION_WHAT_TO_BUY     = 1000 ,
        SHOP_QUESTION_ANYTING_ELSE    = 1001 ,
        SHOP_QUESTION_CONFIRM_TO_BUY  = 1002 ,

        // Rejection Type
        SHOP_REJECT_NOT_ENOUGH_POINT = 2000 ,
    }

    [System.Serializable]
    public class ShopConversationData
    {
        public ShopConversationAsset.ShopConversationEventTypeEnum ConversationEventType ;
        public CharacterAssetManager.CharacterNameEnum CharacterID ;
        public Vector3 TargetPosition ;
        public int     TargetID ;
        public float   OverrideSpeed ;
        public string  TextData ;
    }

    public List<ShopConversationData> ItemList ;

    public ShopConversationData GetConversationData(ShopConversationEventTypeEnum event_type)
    {
        // Only the first entry for each event type can ever be returned here; later entries of the
        // same type are unreachable through this method.
        return ItemList.Find(
                x => (x.ConversationEventType == event_type )
            );
    }
}
