/*
 * Holds one payline's index, line data, symbol names and active flag.
 */
namespace Raltero.Engine.Slots
{
  public class PaylineVO
  {
    public int idx;
    public int[] lineInfo;
    public string[] symbols;
    public bool active = true;

    public PaylineVO(int id)
    {
      this.idx = id;
    }
  }
}
