/*
 * Holds three integer lists, id, heroId and dreamPoint; the private Init empties them.
 */
using System.Collections.Generic;

public class MapDataEnding
{
	public List<int> id = new List<int>();
	public List<int> heroId = new List<int>();
	public List<int> dreamPoint = new List<int>();

	private void Init()
	{
		this.id.Clear();
		this.heroId.Clear();
		this.dreamPoint.Clear();
	}
}
