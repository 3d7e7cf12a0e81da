/// <summary>
/// Per-car upgrade tables; updateData is indexed by category, then [row, level].
/// </summary>
public class CarUpdateData
{
    public float[][,] updateData;
    public int[][] updatePrices;

}
