namespace CallaDex.Combat
{
    /// <summary>
    /// Per-weapon upgrade stages; a weapon without a stage reads zero.
    /// </summary>
    public struct WeaponStages
    {
        public uint Sword;
        public uint Pickaxe;
        public uint Shovel;
        public uint Axe;
        public uint Bow;

        /// <summary>
        /// Bare hands and unknown weapons read stage zero.
        /// </summary>
        public uint StageFor(int weapon) => weapon switch
        {
            WeaponKind.Pickaxe => Pickaxe,
            WeaponKind.Shovel => Shovel,
            WeaponKind.Axe => Axe,
            WeaponKind.Sword => Sword,
            WeaponKind.Bow => Bow,
            _ => 0,
        };
    }
}
