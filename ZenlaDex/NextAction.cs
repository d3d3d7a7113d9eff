/*
 * Declares three choices for the next step: none, a single measurement, or a run.
 */
namespace ZenlaDex
{
  public enum NextAction
  {
    None,
    SingleMeasurement,
    Run
  }
}
