public static class PriceController
{
    /// <summary>
    /// One scale for every base price: a car's CarCost 6 costs 6,000 coins.
    /// </summary>
    public static int CalculatePrice(int basePrice)
    {
        return basePrice * 1000;
    }
}
