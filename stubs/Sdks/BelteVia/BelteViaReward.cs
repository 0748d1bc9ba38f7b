// Stand-in for the BelteVia ad SDK's reward balance and the enumerator over a reward list.
using System.Collections;

namespace BelteVia.UnityPlugin
{
    public class BelteViaReward
    {
        public string RewardId;
        public string RewardName;
        public double Amount;

        public BelteViaReward()
        {
        }

        public BelteViaReward(BelteViaReward other)
        {
            RewardId = other.RewardId;
            RewardName = other.RewardName;
            Amount = other.Amount;
        }

        public override string ToString()
        {
            return RewardName + " (" + RewardId + "): " + Amount;
        }
    }

    public class BelteViaRewardList : IEnumerator
    {
        private readonly BelteViaReward[] rewards;
        private int position = -1;

        public BelteViaRewardList(BelteViaReward[] rewards)
        {
            this.rewards = rewards;
        }

        public BelteViaReward Current
        {
            get { return rewards[position]; }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            position++;
            return position < rewards.Length;
        }

        public void Reset()
        {
            position = -1;
        }
    }
}
