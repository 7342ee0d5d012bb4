/*
 * Holds one epoch entry's button and images plus the epoch it stands for, which EpochsList fills.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Clicker
{		
	public class EpochListItem : MonoBehaviour 
	{
		[SerializeField]
		public Button btn;
		[SerializeField]
		public Image epochIconImage;
		[SerializeField]
		public Image alertImage;
		[SerializeField]
		public Image arrowImage;

		public EpochData epoch { get; set; }
	}
}
