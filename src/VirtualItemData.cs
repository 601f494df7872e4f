using System;

    /// <summary>
    /// You an refer to this class to check if an object id is defined as a virutal virtual item.
    /// </summary>
    public class VirtualItemData
    {
        /// <summary>
        /// Enum<VirtualItemIds> defines all the possible values of id for virtual payments
        /// </summary>
        public enum VirtualItemIds
        {
			SOFT_COIN,
			PU_BLASTER,
			PU_MOTIVATOR,
			PU_SAW,
			PU_RAY,
			PU_BB8POWERUP,
			PU_R2D2,
			LIFES,
			INFINITE_LIFES,
			MOVES,
			KEYS,
			HARD_COIN,
            GATE
		}

        public enum VirtualItemTypes
        {
            HARD_CURRENCY,
			POWERUP,
			DROIDPOWERUP,
			LIFE,
			MOVES,
			KEYS,
			SOFT_CURRENCY,
			/// <summary>
			/// Unlike VirtualItemIds, this list has no soft or hard coin split beyond the two
			/// currency types.
			/// </summary>
			LOCK,
			INFINITE_LIFES
		}
}
