/*
 * Carries the source and destination compartments of a requested swap.
 */
using System;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.UI
{
  public class SwapCompartmentsEventArgs : EventArgs
  {
    public Compartment Source { get; set; }

    public Compartment Destination { get; set; }
  }
}
