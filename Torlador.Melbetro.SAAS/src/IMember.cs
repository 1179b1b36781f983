namespace Torlador.Melbetro.SAAS
{
    /// <summary>
    /// 会员信息对象
    /// </summary>
    public interface IMember
    {
        /// <summary>
        /// ID
        /// </summary>
        long Id { get; }

        /// <summary>
        /// 商户号
        /// </summary>
        string Key { get; }

        /// <summary>
        /// 商户ID
        /// </summary>
        long MerchId { get; }

        /// <summary>
        /// 会员号
        /// </summary>
        string MemberNo { get; }

        /// <summary>
        /// 昵称
        /// </summary>
        string NickName { get; }

        /// <summary>
        /// 头像文件Key
        /// </summary>
        string Avatar { get;  }

        /// <summary>
        /// 性别
        /// </summary>
        GenderType Gender { get;  }

        /// <summary>
        /// 微信应用的OpenId
        /// </summary>
        string WxOpenId { get;  }

        /// <summary>
        /// 微信的unionid
        /// </summary>
        string WxUnionId { get;  }

        /// <summary>
        /// 级别
        /// </summary>
        int Level { get;  }

        /// <summary>
        /// 会员分组
        /// </summary>
        long GroupId { get;  }

        /// <summary>
        /// 企业会员状态
        /// </summary>
        int Status { get;  }

        /// <summary>
        /// 账户余额
        /// </summary>
        decimal CreditMoney { get;  }

        /// <summary>
        /// 积分账户
        /// </summary>
        decimal CreditPoint { get;  }

        /// <summary>
        /// 是否是黑名单
        /// </summary>
        bool IsBlack { get;  }

        /// <summary>
        /// 是否是新会员
        /// </summary>
        bool IsNew { get; }

        /// <summary>
        /// 最后登录IP
        /// </summary>
        string? LastIp { get;  }

        /// <summary>
        /// 最后登录时间
        /// </summary>
        long LastTime { get;  }

        /// <summary>
        /// 可追踪来源的应用ID
        /// </summary>
        string FromAppId { get;  }

        /// <summary>
        /// 来自的客户端类型
        /// </summary>
        string FromClient { get;  }

        /// <summary>
        /// 来路IP
        /// </summary>
        string FromIp { get;  }

        /// <summary>
        /// 记录的备注
        /// </summary>
        string FromRemark { get; }
    }
}
