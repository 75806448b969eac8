/*
 * Scroll list builder for string lists shown with demo scroll elements; its factory takes the list
 * and injects the pool.
 */
using System.Collections.Generic;
using Zenject;

namespace TaldeVik.UI.Demo
{
  public class DemoListBuilder : DataScrollListBuilder<string>
  {
    public DemoListBuilder(DemoScrollElement.Pool pool, IList<string> viewData) : base(pool, viewData) { }

    public class Factory : Factory<IList<string>, DemoListBuilder>
    {
    }
  }
}
