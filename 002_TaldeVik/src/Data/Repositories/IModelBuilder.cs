/*
 * Builds the model of a content (its game data, venue bundles, calibrations) before it is shown;
 * set on Content.ModelBuilder (StadiumGameModelBuilder, ZENTATIAGameModelBuilder, ...).
 */
using System;

namespace Data.Repositories
{
    public interface IModelBuilder
    {
        IObservable<bool> Build(string id);
    }
}
