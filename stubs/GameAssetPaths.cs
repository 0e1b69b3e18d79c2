// Stand-in for the game's asset-path pack (RoR2BepInExPack.GameAssetPathsBetter), which cannot
// be had here: the keys that the plug-in asks Addressables for, answered from hostcontent.txt.
namespace RoR2BepInExPack.GameAssetPathsBetter
{
    public static class RoR2_Base_Shaders
    {
        public const string HGStandard_shader = "RoR2/Base/Shaders/HGStandard.shader";
        public const string HGCloudRemap_shader = "RoR2/Base/Shaders/HGCloudRemap.shader";
    }

    public static class RoR2_Base_Bell
    {
        public const string BellBody_prefab = "RoR2/Base/Bell/BellBody.prefab";
    }

    public static class RoR2_Base_EliteFire
    {
        public const string EliteFireEquipment_asset = "RoR2/Base/EliteFire/EliteFireEquipment.asset";
        public const string DisplayEliteHorn_prefab = "RoR2/Base/EliteFire/DisplayEliteHorn.prefab";
    }

    public static class RoR2_Base_EliteLightning
    {
        public const string EliteLightningEquipment_asset = "RoR2/Base/EliteLightning/EliteLightningEquipment.asset";
        public const string DisplayEliteRhinoHorn_prefab = "RoR2/Base/EliteLightning/DisplayEliteRhinoHorn.prefab";
    }

    public static class RoR2_Base_EliteIce
    {
        public const string EliteIceEquipment_asset = "RoR2/Base/EliteIce/EliteIceEquipment.asset";
        public const string DisplayEliteIceCrown_prefab = "RoR2/Base/EliteIce/DisplayEliteIceCrown.prefab";
    }

    public static class RoR2_Base_ElitePoison
    {
        public const string ElitePoisonEquipment_asset = "RoR2/Base/ElitePoison/ElitePoisonEquipment.asset";
        public const string DisplayEliteUrchinCrown_prefab = "RoR2/Base/ElitePoison/DisplayEliteUrchinCrown.prefab";
    }

    public static class RoR2_Base_EliteHaunted
    {
        public const string EliteHauntedEquipment_asset = "RoR2/Base/EliteHaunted/EliteHauntedEquipment.asset";
        public const string DisplayEliteStealthCrown_prefab = "RoR2/Base/EliteHaunted/DisplayEliteStealthCrown.prefab";
    }
}
