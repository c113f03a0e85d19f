using TaldaTor.Shared.Interfaces;

namespace FTM.Shared
{
    public static partial class Utils
    {
        /// <summary>
        /// Whether <paramref name="fact"/> is the preferred fact of its type in <paramref name="container"/>
        /// (the fact's owner when the container is null).
        /// </summary>
        public static bool FactIsPreferred(IFactContainer container, IFact fact)
        {
            if (fact == null) return false;
            container = container ?? fact.Owner as IFactContainer;
            IFact preferred = container?.Facts?.GetPreferred(fact.Type.ID);
            return preferred != null && (ReferenceEquals(preferred, fact) || preferred.ID == fact.ID);
        }
    }
}
