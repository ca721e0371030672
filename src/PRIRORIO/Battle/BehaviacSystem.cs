/*
 * Aspect that configures the behaviac workspace when woken. It points the workspace at the
 * exported behaviour files, selects the XML format and turns on agent execution. Destroy and
 * Update do nothing.
 */
using UnityEngine;

using SyleRel.Notifications;
using SyleRel.AspectContainer;

namespace PRIRORIO.Battle
{
	public class BehaviacSystem : Aspect, IObserve, IUpdate, IAwake, IDestroy
	{
		public BehaviacSystem()
		{
		}

		public void Awake()
		{
            InitBehavic();
		}

		public void Destroy()
		{
		}

		public void Update()
		{
		}

        private bool InitBehavic()
        {
            behaviac.Debug.LogWarning("InitBehavic");
            behaviac.Workspace.Instance.FilePath = ExportedFilePath;
            behaviac.Workspace.Instance.FileFormat = behaviac.Workspace.EFileFormat.EFF_xml;
            behaviac.Workspace.Instance.IsExecAgents = true;
            return true;
        }

        static private string ExportedFilePath
        {
            get
            {
                string resRelativePath = "/Resources/behaviac/exported";

                // The Windows editor and player resolve the folder under Application.dataPath;
                // every other platform gets the relative path under Assets.
                if (Application.platform == RuntimePlatform.WindowsEditor)
                {
                    return Application.dataPath + resRelativePath;
                }
                else if (Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    return Application.dataPath + resRelativePath;
                }
                else
                {
                    return "Assets" + resRelativePath;
                }
            }
        }
	}
}
