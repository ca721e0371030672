/*
 * Calls Destroy on each container aspect that implements IDestroy, in Aspects order, so observers
 * added in Awake get removed.
 */
using SyleRel.AspectContainer;
using UnityEngine;

public static class DestroyExtensions
{
    static public void Destroy(this IContainer container)
    {
        foreach (var aspect in container.Aspects())
        {
            var destroyAspect = aspect as IDestroy;
            if (destroyAspect != null)
            {
                destroyAspect.Destroy();
            }
        }
    }
}
