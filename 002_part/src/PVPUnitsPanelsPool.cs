/// <summary>
/// Units-panel pool that resets each panel before returning it to the pool.
/// </summary>
public class PVPUnitsPanelsPool: ObjectPool<PVPUnitsPanel> {
   public override void ReturnObject(PVPUnitsPanel t) {
      t.Reset();
      base.ReturnObject(t);
   }
}
