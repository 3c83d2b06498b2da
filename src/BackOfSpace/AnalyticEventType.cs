namespace BackOfSpace {
    /// <summary>
    /// GameManager sends COMPLETE_TREASURY + region when a region is completed, SaveLoadManager sends
    /// DIE_TREASURY + region on a loss and NPC_TYPED_0 + npc when an NPC is typed, so each of those
    /// runs stays consecutive and in region order.
    /// </summary>
    public enum AnalyticEventType {
        BUY,
        COMPLETE_REGION,
        LOSE_REGION,
        ENTER_TERMINAL,
        ENTER_STATS,
        ENTER_SYSTEM,
        NPC_Skill_Unlock_MILF,
        NPC_Skill_Unlock_DEMON,
        NPC_Skill_Unlock_DEAR,
        NPC_Skill_Unlock_OLDTV,
        USB_RHYTHMICFEEL_ON,
        USB_RHYTHMICFEEL_OFF,
        USB_DEMONSLEVERAGE_ON,
        USB_DEMONSLEVERAGE_OFF,
        USB_SIGNALANALYZER_ON,
        USB_SIGNALANALYZER_OFF,
        USB_TUNNELVISION_ON,
        USB_TUNNELVISION_OFF,
        COMPLETE_TREASURY = 19,
        COMPLETE_ARMORY,
        COMPLETE_ARCHIVE,
        COMPLETE_COMMAND,
        DIE_TREASURY,
        DIE_ARMORY,
        DIE_ARCHIVE,
        DIE_COMMAND,
        NPC_TYPED_0,
        NPC_TYPED_1,
        NPC_TYPED_2,
        NPC_TYPED_3,
        NPC_TYPED_4
    }
}
