/*
 * Ad SDK adapter for platforms without support. Init moves the status from NONE to WAITING, then
 * InitSDK reads a key and marks the status FAILED with an explanatory message.
 */
using UnityEngine;

namespace AdSdk
{
	public class UnsupportedSdkAdapter : MonoBehaviour, ISdkAdapter
	{
		private SdkInfo _info;
		private string appKey = string.Empty;

		public SdkInfo info
		{
			get
			{
				return _info;
			}
			private set
			{
				_info = value;
			}
		}

		public void Init(string name)
		{
			// Only the first call acts, because the status is no longer NONE afterwards and later
			// calls are ignored.
			if (info.status == SDKStatus.NONE)
			{
				info = new SdkInfo(name, SDKStatus.WAITING, "Start initializing.");
				InitSDK();
			}
		}

		private void InitSDK()
		{
			appKey = SdkKeys.KeyStore.GetKey("LfkCjVJ0702Ncnj7519C0613hShS");
			_info.status = SDKStatus.FAILED;
			_info.message = "Platform is not supported";
		}
	}
}
