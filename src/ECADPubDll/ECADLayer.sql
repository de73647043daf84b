-- 图层标准库（SQLite）的表结构，SQLHelper.DbPath 指向的库文件由此建立；数据由用户填写，此处不带数据
-- 例：sqlite3 ECADLayer.db < ECADLayer.sql
-- LayerName 英文层名，LayerDesc 中文层名；颜色为 ACI 颜色号，线宽以毫米计（如 0.3），大于 10 时按 1/100 毫米计（如 30）
-- CrelayByCname 读 LayColor/LayLineT/LayLineW，其余方法读 LayerColor/LayerLineStyle/LayerLineWidth，两套列都有
-- 线宽列用 DOUBLE：Mono.Data.Sqlite 把声明为 REAL 的列读成单精度，0.13 读出为 0.1299999… 而转成线宽 12

-- 制图层
CREATE TABLE tbECAD_ZT_Layer (
    LayID INTEGER PRIMARY KEY,
    LayerName TEXT,
    LayerDesc TEXT,
    LayerColor INTEGER,
    LayerLineStyle TEXT,
    LayerLineWidth DOUBLE DEFAULT 0,
    SortId INTEGER,
    LayMemo TEXT,
    LayColor INTEGER,
    LayLineT TEXT,
    LayLineW DOUBLE DEFAULT 0
);

-- 图形层
CREATE TABLE tbECAD_DT_Layer (
    LayID INTEGER PRIMARY KEY,
    LayerName TEXT,
    LayerDesc TEXT,
    LayerColor INTEGER,
    LayerLineStyle TEXT,
    LayerLineWidth DOUBLE DEFAULT 0,
    SortId INTEGER,
    LayMemo TEXT,
    LayColor INTEGER,
    LayLineT TEXT,
    LayLineW DOUBLE DEFAULT 0
);

-- 图层的属性下拉选项：LayerID 对应 tbECAD_ZT_Layer.LayID，XdataID 为属性号（如 '4902' 退让属性），按 OrderID 排序
CREATE TABLE Enty_Xdata_Cmb2016 (
    xdata TEXT,
    LayerID INTEGER,
    XdataID TEXT,
    OrderID INTEGER
);
