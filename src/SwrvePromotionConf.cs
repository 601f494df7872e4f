using System.Collections.Generic;

using Core.Json;

/// <summary>
/// Keeps the promotion list passed in and mutates it directly, so the caller's list sees every
/// change.
/// </summary>
public class SwrvePromotionConf
{
    /// <summary>
    /// The data.
    /// </summary>
    private List<SwrvePromotionJson> data;

    /// <summary>
    /// Initializes a new instance of the <see cref="SwrvePromotionConf"/> class.
    /// </summary>
    /// <param name="data">Data.</param>
    public SwrvePromotionConf(List<SwrvePromotionJson> data)
    {
        this.data = data;
    }

    /// <summary>
    /// Adds a promotion.
    /// </summary>
    /// <param name="promotion">Promotion.</param>
    public void AddPromotion(SwrvePromotionJson promotion)
    {
        // Replaces any promotion with the same uid. The new one is moved to the end instead of
        // taking the old position.
        int index = -1;
        for (int i = 0; i < data.Count; i++)
        {
            if (data[i].uid == promotion.uid)
            {
                index = i;
                break;
            }
        }
        if (index != -1)
        {
            data.RemoveAt(index);
        }
        // If data is null, this and the loop above throw.
        data.Add(promotion);
    }

    /// <summary>
    /// Clears the promotions.
    /// </summary>
    public void ClearPromotions()
    {
        data.Clear();
    }

    /// <summary>
    /// Gets the promotions.
    /// </summary>
    /// <returns>The promotions.</returns>
    public List<SwrvePromotionJson> GetPromotions()
    {
        return data;
    }
}
