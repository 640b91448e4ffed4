/*
 * Variants of GameInstanceState that set their own Serializer and Deserializer in the constructor.
 * One takes the ByteSerializer pair for a second type argument; the other clamps a float to 0..1
 * and packs it into one byte.
 */
using System;
using GameCore.Tools.Serialization;
using UnityEngine;

namespace GameCore.Data {
	public class GameInstanceState<T, TOut> : GameInstanceState<T> {
		public GameInstanceState(GameInstanceStatePhase phase = GameInstanceStatePhase.Normal) : base(phase) {
			Serializer = ByteSerializer.GetSerializer<TOut>();
			Deserializer = ByteSerializer.GetDeserializer<TOut>();
		}
	}

	public class GameInstanceStateProgress : GameInstanceState<float> {
		public override float value {
			get { return base.value; }
			set { base.value = Math.Min(Math.Max(0f, value), 1f); }
		}

		public GameInstanceStateProgress(GameInstanceStatePhase phase = GameInstanceStatePhase.Normal) : base (phase) {
			Serializer = SerializeProgress;
			Deserializer = DeserializeProgress;
		}

		public static byte[] SerializeProgress(object value) {
			var val = Convert.ToSingle(value);
			// The cast truncates, so 0.5 × 255 = 127.5 is stored as 127 and reads back as 127/255
			// ≈ 0.498.
			var b = (byte)(val * 255f);
			return new[] {b};
		}
		
		public static object DeserializeProgress(byte[] data, out int newOffset, int offset = 0) {
			// Each progress value uses exactly one byte, so the next value starts one byte later.
			newOffset = offset + 1;
			return data[offset] / 255f;
		}
	}
}
