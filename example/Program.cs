using UnityEngine;

public static class Program {
	public static void Main() {
		TitleScene.BuildPersistent();
		Engine.Step();
	}
}
